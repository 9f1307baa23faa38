/*
 * Replays the recorded treatments of a stored simulation or optimization onto freshly loaded
 * treatment units and saves the regrown programs into a new simulation. DoWork drives the whole
 * run. It reads the source unit ids from the result database and classifies units into forest
 * domains through the active template. It then reads each unit's stored alternatives and
 * treatments, and for each domain loads the units, selects nature-conservation set-asides and
 * rebuilds one program per alternative, either in parallel or sequentially. Regular units must be
 * rebuilt before set-asides, because set-asides reuse their parent's program through the shared
 * _recentPrograms dictionary. Progress and cancellation pass through the StatusChanged,
 * WorkChanged and ProgressChanged events, and an optional tree log is written just before the
 * final save.
 */
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.NatureConservation;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Checkerboard;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.Properties;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    /// <summary>
    /// Holds per-run state (_recentPrograms, _noDomains, _hasSetAsides, _logTrees, the cancel
    /// flags) that DoWork resets or rebuilds at the start of each call.
    /// </summary>
    public class RerunSimulationProgramManager : ILongRunningOperation, IBackgroundOperation
    {
        /// <summary>
        /// Target of the re-run: every rebuilt program is saved into it, and it is saved as a whole
        /// only when the run is not cancelled.
        /// </summary>
        private readonly Simulation _newSimulation;
        /// <summary>
        /// Supplies the analysis area, planning horizon, period midpoint setting and climate
        /// reference year that every rebuilt program copies.
        /// </summary>
        private readonly Simulation _sourceSimulation;
        /// <summary>
        /// Its ProgramType decides whether alternatives come from optimization results or
        /// simulation units, and its Guid keys that query.
        /// </summary>
        private readonly SimulationTypesContainer _container;
        private readonly IProject _project;
        /// <summary>
        /// Periods at which tree state is logged; a null or empty list turns tree logging off in
        /// DoWork.
        /// </summary>
        private readonly IList<int> _logPeriods;
        private readonly ISet<SpeciesGroupCode> _logSpecies;
        /// <summary>
        /// Result database of the source simulation, used for all guid, alternative and control
        /// category lookups.
        /// </summary>
        private readonly DBInfo _dbInfo;
        private bool _logTrees = false;
        /// <summary>
        /// Maps a parent unit guid to its rebuilt program. Keys are seeded with null only for
        /// parents of set-asides, and recreateTreatmentProgram writes only to existing keys, so
        /// only those parents are kept. It is concurrent because parallel workers write to it.
        /// </summary>
        private ConcurrentDictionary<Guid, FellingPrograms> _recentPrograms;
        /// <summary>
        /// Template named "Active" from the project; it classifies units into forest domains and
        /// supplies the domain-evaluation step count.
        /// </summary>
        private readonly ForestDomainTemplate _activeTemplate;
        /// <summary>
        /// Set by any worker or by the set-aside loop when a listener cancels; other workers read
        /// it to stop early, and it skips the log and the save.
        /// </summary>
        private bool _cancelled = false;
        /// <summary>
        /// Set by the template event handlers while domains are being classified; DoWork returns
        /// without generating anything when it is true.
        /// </summary>
        private bool _domainClassificationCancelled;
        /// <summary>
        /// Starts at 1 so that NumberOfBigSteps gives a usable count before DoWork has counted the
        /// non-empty domains.
        /// </summary>
        private int _noDomains = 1;
        /// <summary>
        /// Optional predicates evaluated on the temporary control category; when a predicate is
        /// null, the matching flag passed to TreatmentProposalManager is false.
        /// </summary>
        public Func<IControlCategory, bool> ForestFuelThinning;
        public Func<IControlCategory, bool> ForestFuelSelection;
        public Func<IControlCategory, bool> ForestFuelFinalFelling;
        public Func<IControlCategory, bool> StumpExtractionFinalFelling;

        /// <summary>
        /// Created in DoWork from the analysis area's forest database and used to load units for
        /// each domain.
        /// </summary>
        private ForestManager _forestManager;
        /// <summary>
        /// Becomes true once any domain yields set-asides and stays true, so later domains also run
        /// the set-aside phase even when their own list is empty.
        /// </summary>
        private bool _hasSetAsides;


        /// <summary>
        /// Public constructor of the <c>RerunSimulationManger</c> class.
        /// </summary>
        /// <param name="project">The Project the re-run simulation is based on</param>
        /// <param name="selectedSimulation">The output from a simulation that to use as the starting point for the re-run</param>
        /// <param name="newSimulation">The simulation that receives the results of the re-run</param>
        /// <param name="logPeriods">The periods after which the tree state is written to the log file</param>
        /// <param name="logSpecies">The species groups to include in the tree log</param>
        public RerunSimulationProgramManager(IProject project, SimulationTypesContainer selectedSimulation,
            Simulation newSimulation, IList<int> logPeriods, ISet<SpeciesGroupCode> logSpecies)
        {
            _newSimulation = newSimulation;
            _container = selectedSimulation;
            _sourceSimulation = selectedSimulation.Simulation;

            // The new simulation gets an optimization record up front, as the other generators give
            // theirs, so that its best programs (the stored alternatives with their proportions, or a
            // simulation's program 1) have somewhere to go.
            _newSimulation.CreateOptimization("Rerun optimization");

            _project = project;
            _logPeriods = logPeriods;
            _logSpecies = logSpecies;
            // All later result-database queries run against the source's database, not the new
            // simulation's.
            _dbInfo = selectedSimulation.Simulation.TargetDatabase;
            // Resolved once here; DoWork uses it without a null check.
            _activeTemplate = ProjectItemLoader<ForestDomainTemplate>.FindItem(_project, "Active", true);
        }



        /// <summary>
        /// Event for monitoring the progress of the program generator
        /// </summary>
        public event CancelEventHandler ProgressChanged;

        /// <summary>
        /// Event for indicating the amount of work  (how many steps needed in progress bar)
        /// </summary>
        public event CancelEventHandler WorkChanged;

        /// <summary>
        /// The number of iterations this task will require.
        /// Usefull for displaying porgress bars etc.
        /// </summary>
        public int NumberOfBigSteps
        {
            // Worked example: 2 domains with set-asides and logging give 3 + 2*3 + 1 = 10, and 2
            // domains without either give 3 + 2*2 = 7. _noDomains, _hasSetAsides and _logTrees
            // change only inside DoWork, so the value grows while the run is in progress.
            get
            {
                // Load and create tree units +  Classify forest domains + Evaluate forest domains 
                // +(NC + 2) * ForestDomains + Write log (if necessary)
                return 3 + _noDomains * (_hasSetAsides ? 3 : 2) + (_logTrees ? 1 : 0);
            }
        }


        /// <summary>
        /// Method that generates the treatment programs
        /// </summary>
        public void DoWork()
        {
            // Reset so that a second call on the same instance is not ended early by a previous
            // cancel.
            _cancelled = false;
            _domainClassificationCancelled = false;

            OnStatusChanged(Resources.RerunSimulationProgramManager_Loading_treatment_units, 1);

            // The new simulation shares the source's analysis area, so the units are loaded from
            // the same forest database.
            _newSimulation.AnalysisArea = _sourceSimulation.AnalysisArea;
            _forestManager = new ForestManager(_newSimulation.AnalysisArea.ForestDb);
            // Unit guids stored for the source simulation, collected as a set so duplicates count
            // once.
            ICollection<Guid> treatmentUnitGuids = getTreatmentUnitGuidsFromSimulationGuid();

            // The stored units that are found in the forest database, wrapped for domain
            // classification; it is compared by count with the stored guids.
            var treatmentUnitInfos =
                getTreatmentUnitInfos(treatmentUnitGuids)
                    .ToList();

            // Example: 120 stored guids but 100 units in the area gives a warning and the run
            // continues with the 100; 0 units gives a warning and a return with nothing saved.
            if (treatmentUnitInfos.Count < treatmentUnitGuids.Count)
            {
                string simulationType =
                    _container.ProgramType == ResultType.Simulation ? "simulation" : "optimization";
                if (treatmentUnitInfos.Count == 0)
                {
                    OutputWindow.OutputWarning(
                        $"None of the treatment units from the selected {simulationType} were found in the current forest database.");
                    return;
                }

                OutputWindow.OutputWarning($"Some of the treatment units from the selected {simulationType} could not be found in the current forest database.");
            }

            // The step count comes from the template, because classification reports its own
            // progress through the forwarded events.
            OnStatusChanged(Resources.TreatmentProgramManager_EvaluatingForestDomains,
                _activeTemplate.NumberOfBigSteps);

            // Returns null when classification was cancelled, so the flag is checked before the
            // dictionary is used.
            var tUnitsPerDomain = getTreatmentUnitsPerForestDomain(treatmentUnitInfos);

            if (_domainClassificationCancelled)
                return;

            // These local functions let the checkerboard check read each category's
            // TpgControlTable without depending on this class.
            TreatmentManagement getManagementSystem(IControlCategory ia)
            {
                return ia.GetControlTable<TpgControlTable>().ManagementSystem;
            }

            bool checkerboardRemainSeparate(IControlCategory ib)
            {
                return ib.GetControlTable<TpgControlTable>().CheckerboardKeepAsSeparate;
            }

            // When the check returns false, the run ends before any program is generated or saved.
            if (
                !CheckerboardAllocator.VerifyForestDomainSettingsWithDialog(
                    _activeTemplate,
                    getManagementSystem,
                    checkerboardRemainSeparate
                    ))
            {
                return;
            }

            // Clears any cached storm configuration before the run.
            StormConfigurationHandler.ClearCache();

            // Tree logging is on only when at least one log period was given.
            _logTrees = _logPeriods != null && _logPeriods.Count > 0;
            _hasSetAsides = false;

            // Counts only domains that still have units; it feeds NumberOfBigSteps.
            _noDomains = tUnitsPerDomain.Count(kv => kv.Value.Count > 0);
            // A MaxNumberOfThreads of 1 selects the plain loop, 0 selects PLINQ with its default
            // degree, and any other value is passed as the degree of parallelism.
            int maxThreads = AppSettingsManager.Settings<PerformanceSettings>().MaxNumberOfThreads;
            bool isSingleThreaded = maxThreads == 0;
            bool isMultiThreaded = maxThreads != 1;

            // An optimization source gives one entry per stored alternative with its proportion; a
            // simulation source gives alternative 1 with proportion 1.0 for each unit.
            var treatmentUnitAlternatives = getAlternativesForTreatmentUnits();
            // Maps each unit guid to its alternatives and their recorded treatments. The out flag
            // selects, in recreateTreatmentProgram, whether proposals are replayed and grown
            // directly or recalculated by the generator.
            IDictionary<Guid, ICollection<TreatmentUnitAlternative>> treatmentInfos =
                ((SimulationReader)_sourceSimulation.GetResultReader()).GetSimulationTreatments(treatmentUnitAlternatives, out bool treatmentsPastHorizon);

            // Written from parallel workers; when a unit has several alternatives, the last write
            // for it is what gets logged.
            var logDictionary = new ConcurrentDictionary<Guid, Forest.TreatmentUnit>();
            _recentPrograms = new ConcurrentDictionary<Guid, FellingPrograms>();


            // Domains are processed one after another; only the units within a domain run in
            // parallel.
            foreach (KeyValuePair<ForestDomain, IList<TreatmentUnitInfo>> kv in tUnitsPerDomain)
            {
                ForestDomain domain = kv.Key;
                OnStatusChanged(Resources.TreatmentProgramManager_Loading_title + kv.Key.Name,
                    1);

                // Blocks on the asynchronous loader so the rest of the loop stays synchronous.
                List<Forest.TreatmentUnit> tUnitsInDomain =
                    _forestManager.GetTreatmentUnits(kv.Value, _sourceSimulation.NoOfPlanningPeriods + 15, 200)
                        .GetAwaiter().GetResult();

                // Set-aside rules come from the NatureConservationControlTable in the domain's own
                // settings category.
                var ncAllocator =
                    new NatureConservationAllocator(
                        (NatureConservationControlTable)domain.DomainSettingsCategory.GetControlTable(
                            typeof(NatureConservationControlTable)), null);

                // A true result means the listener cancelled through CancelFunc; the run stops
                // with nothing saved.
                if (ncAllocator.SetAside(tUnitsInDomain, out var setAsides, CancelFunc))
                {
                    _cancelled = true;
                    return;
                }

                _hasSetAsides |= setAsides.Count > 0;

                setAsides.Sort(); // Make sure set-asides and the corresponding base units are treated in the correct order
                // Sorting the regular units gives a fixed processing order in the sequential path
                // as well.
                tUnitsInDomain.Sort();

                // Seeds a null entry for each set-aside's parent so that the parent's rebuilt
                // program is stored when it is generated. The existence check keeps a program
                // already stored by an earlier domain.
                foreach (Forest.TreatmentUnit setAsideUnit in setAsides)
                {
                    if (setAsideUnit.ParentTreatmentUnitGuid.HasValue &&
                        setAsideUnit.SetAsideType != SetAsideType.NoRelation)
                    {
                        if (!_recentPrograms.ContainsKey(setAsideUnit.ParentTreatmentUnitGuid.Value))
                        {
                            _recentPrograms[setAsideUnit.ParentTreatmentUnitGuid.Value] = null;
                        }
                    }
                }

                // One step per unit info in the domain, matching the single OnStepped call in each
                // worker.
                OnStatusChanged(Resources.TreatmentProgramManager_Generating_treatment_programs + kv.Key.Name,
                    kv.Value.Count);
                int treatmentUnitCount = tUnitsInDomain.Count;
                // Lets a chunk that sees _cancelled stop PLINQ from starting further ranges.
                CancellationTokenSource cts = new CancellationTokenSource();
                // Each call builds its own generator, set to manual scheduling with enforced
                // proposals, so parallel workers share no generator instance.
                Action<int> generateForTUnitIndex = i =>
                {
                    TreatmentProgramGenerator tpg = new TreatmentProgramGenerator(
                            _sourceSimulation.PeriodMidPoint, true, _sourceSimulation.NoOfPlanningPeriods,
                            1, _newSimulation.ResultTypes,
                            _newSimulation.ForestDatabase, null)
                    {
                        TreatmentProposalSource = TreatmentProposalSource.ManualScheduling,
                        EnforceTreatmentProposalApplication = true,
                        ReferenceYearForClimateModel = _sourceSimulation.ReferenceYear
                    };
                    Forest.TreatmentUnit tUnit = tUnitsInDomain[i];
                    // Aligns the unit's horizon with the source so the replay covers the same
                    // periods.
                    tUnit.PlanningHorizon = _sourceSimulation.NoOfPlanningPeriods;
                    // One progress step per unit; a listener can cancel by setting Cancel.
                    CancelEventArgs e = new CancelEventArgs();
                    OnStepped(e);
                    if (e.Cancel)
                    {
                        _cancelled = true;
                        return;
                    }

                    // Units with no stored treatments are skipped and get no program.
                    if (treatmentInfos.TryGetValue(tUnit.TreatmentUnitGuid, out ICollection<TreatmentUnitAlternative> altFellingInfos))
                    {
                        // The order affects the outcome
                        foreach (var altFellingInfo in altFellingInfos)
                        {

                            // Each alternative is replayed on the same unit object in stored
                            // order, and each one saves its own program.
                            recreateTreatmentProgram(tpg, tUnit, domain, altFellingInfo.Treatments,
                                altFellingInfo.AlternativeNo, treatmentsPastHorizon, _newSimulation, _sourceSimulation,
                                altFellingInfo.Proportion);
                            // Keeps the unit for the tree log under its guid.
                            logDictionary[tUnit.TreatmentUnitGuid] = tUnit;
                        }
                    }
                };

                if (isMultiThreaded)
                {
                    // Partitioner ranges hold at most 5 indices; for example, 12 units give [0,5),
                    // [5,10) and [10,12), each handled by one worker.
                    try
                    {
                        (isSingleThreaded
                                ? Partitioner.Create(0, treatmentUnitCount, 5).AsParallel()
                                : Partitioner.Create(0, treatmentUnitCount, 5).AsParallel()
                                    .WithDegreeOfParallelism(maxThreads))
                            .WithCancellation(cts.Token)
                            .ForAll(range =>
                            {
                                // Skips the whole range when another worker has already seen a
                                // cancel.
                                if (_cancelled)
                                    return;

                                for (int i = range.Item1; i < range.Item2; ++i)
                                {
                                    generateForTUnitIndex(i);
                                }

                                // Signals the token so PLINQ stops handing out the remaining
                                // ranges.
                                if (_cancelled)
                                    cts.Cancel();
                            });
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (AggregateException ex)
                    {
                        // A single failure is rethrown as its own exception type; several failures
                        // are merged into one exception whose message joins theirs with CRLF.
                        if (ex.InnerExceptions.Count == 1)
                            throw ex.InnerExceptions[0];
                        else
                        {
                            throw new Exception(string.Join("\r\n",
                                ex.InnerExceptions.Select(ie => ie.Message)));
                        }
                    }
                }
                else
                {
                    // Sequential path used when MaxNumberOfThreads is 1.
                    for (int i = 0; i < tUnitsInDomain.Count; ++i)
                    {
                        generateForTUnitIndex(i);
                    }

                    // Leaves the domain loop, skipping this domain's set-aside phase and all
                    // remaining domains.
                    if (_cancelled)
                        break;
                }


                // Runs only after every regular unit of the domain, so any parent program rebuilt
                // in this domain is already in _recentPrograms.
                if (_hasSetAsides)
                {
                    OnStatusChanged(Resources.TreatmentProgramManager_Generating_NC + kv.Key.Name,
                        setAsides.Count);
                    // One generator is shared, since set-asides run sequentially; it is not put
                    // into manual scheduling.
                    TreatmentProgramGenerator tpg =
                    new TreatmentProgramGenerator(_sourceSimulation.PeriodMidPoint, true,
                        _sourceSimulation.NoOfPlanningPeriods, 1,
                        _newSimulation.ResultTypes, _newSimulation.ForestDatabase, null)
                        {
                            ReferenceYearForClimateModel = _sourceSimulation.ReferenceYear
                        };
                    foreach (Forest.TreatmentUnit sUnit in setAsides)
                    {
                        // Finds the parent's rebuilt program, if the parent was rebuilt in this or
                        // an earlier domain.
                        FellingPrograms oldPrograms = null;
                        var hasParentTUnitGuid = sUnit.ParentTreatmentUnitGuid.HasValue;
                        if (hasParentTUnitGuid)
                            _recentPrograms.TryGetValue(sUnit.ParentTreatmentUnitGuid.Value, out oldPrograms);

                        TreatmentProgram sTp = null;
                        // Without a parent program, the program is built from a control category
                        // that resolves to the domain's first connection.
                        if (oldPrograms == null)
                        {
                            IControlCategory cc = getControlCategoryForTreatmentUnit(sUnit, domain);
                            sUnit.ForestDomain = domain; //needed for control category selector
                            sTp = tpg.GenerateNCTreatmentProgram(sUnit, cc,
                                domain.DomainSettingsCategory, null);
                        }
                        else
                        {
                            // With a parent program, the set-aside takes the parent program's
                            // forest domain and is generated from that program.
                            sUnit.ForestDomain = oldPrograms.ForestDomain; 
                            // recreateTreatmentProgram always stores exactly one program, so any
                            // other count is treated as an error.
                            if (oldPrograms.Count != 1)
                                throw new Exception("Expected exactly one parent program");
                            sTp = tpg.GenerateNCTreatmentProgram(sUnit, oldPrograms[0],
                                domain.DomainSettingsCategory);
                        }

                        // A null program saves nothing, but the unit still counts a step and is
                        // still logged.
                        if (sTp is not null)
                        {
                            sTp.BestProgram = true;
                            sTp.Proportion = 1; //it should already be 1
                                                // Save the treatment program
                            _newSimulation.SaveTreatmentProgram(sTp);
                        }
                        // One progress step per set-aside; a cancel here ends only this loop.
                        CancelEventArgs e = new CancelEventArgs();
                        OnStepped(e);
                        if (e.Cancel)
                        {
                            _cancelled = true;
                            // After this break, the domain loop continues unless the token was
                            // cancelled, but _cancelled makes later workers return early and skips
                            // the log and the save.
                            break;
                        }

                        logDictionary[sUnit.TreatmentUnitGuid] = sUnit; // Store for logging later
                    }
                }
                // Only the parallel path sets the token; a cancel in the sequential path already
                // left the loop through its own break.
                if (cts.IsCancellationRequested)
                    break;
            }

            // If everything went well write the log file
            if (!_cancelled)
            {
                // Units are written ordered by Description so the log order does not depend on
                // thread timing.
                if (_logTrees)
                {
                    OnStatusChanged("Writing tree log", 1);
                    new TreatmentUnitLogger().LogTreesInTreatmentUnitsToFile(
                        logDictionary.Values.OrderBy(t => t.Description).ToList(),
                        _logPeriods, _logSpecies);
                }

                // Finally, save the result
                OnStatusChanged(Resources.TreatmentProgramManager_Saving, 1);
                // The new simulation is saved only when no step was cancelled.
                _newSimulation.Save();
            }
        }


        /// <summary>
        /// Returns the control category of the parent's first rebuilt program when one is cached;
        /// otherwise it returns the category of the domain's first control category connection.
        /// </summary>
        private IControlCategory getControlCategoryForTreatmentUnit(
            Forest.TreatmentUnit tUnit, ForestDomain domain)
        {
            IList<ControlCategoryConnection> ccConnections =
                domain.ControlCategoryConnections;
            FellingPrograms oldPrograms = null;
            if (tUnit.ParentTreatmentUnitGuid.HasValue)
                _recentPrograms.TryGetValue(tUnit.ParentTreatmentUnitGuid.Value, out oldPrograms);

            if (oldPrograms != null) //first, check the parent:s control categories
            {
                return oldPrograms[0].ControlCategory; 
            }

            return ccConnections.First().ControlCategory;
        }

        private bool simulationHasCheckerboardResults(Simulation simulation)
        {
            return simulation.ManagementSystems.Contains(TreatmentManagement.Checkerboard);
        }

        /// <summary>
        /// Event to monitor changes in the status of the generator
        /// </summary>
        public event EventHandler<StatusEventArgs> StatusChanged;


        /// <summary>
        /// Forwards template progress as WorkChanged and records the listener's cancel; a later
        /// event overwrites an earlier flag.
        /// </summary>
        private void _activeTemplate_ProgressChanged(object sender, CancelEventArgs e)
        {
            OnWorked(e);
            _domainClassificationCancelled = e.Cancel;
        }

        /// <summary>
        /// Same forwarding as the progress handler, so both kinds of template event drive the same
        /// work listener.
        /// </summary>
        private void _activeTemplate_WorkChanged(object sender, CancelEventArgs e)
        {
            OnWorked(e);
            _domainClassificationCancelled = e.Cancel;
        }

        /// <summary>
        /// Each template status change becomes one ProgressChanged step, and its cancel answer is
        /// recorded.
        /// </summary>
        private void _activeTemplate_StatusChanged(object sender, StatusEventArgs e)
        {
            CancelEventArgs cancelE = new CancelEventArgs();
            OnStepped(cancelE);
            _domainClassificationCancelled = cancelE.Cancel;
        }

        /// <summary>
        /// Listeners signal a cancel by setting Cancel on the passed args; with no listener, Cancel
        /// stays false.
        /// </summary>
        private void OnStepped(CancelEventArgs e)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, e);
        }

        private void OnWorked(CancelEventArgs e)
        {
            if (WorkChanged != null)
                WorkChanged(this, e);
        }

        /// <summary>
        /// Passed to the set-aside allocator: it raises WorkChanged and returns whether a listener
        /// asked to cancel.
        /// </summary>
        private bool CancelFunc()
        {
            CancelEventArgs e = new CancelEventArgs();
            OnWorked(e);
            return e.Cancel;
        }

        /// <summary>
        /// Raised for each new phase; the step count tells listeners how many steps the phase will
        /// report.
        /// </summary>
        private void OnStatusChanged(string status, int steps)
        {
            if (StatusChanged != null)
                StatusChanged(this, new StatusEventArgs(status, steps));
        }


        /// <summary>
        /// Runs a query for the source simulation's unit guids and disposes the context before the
        /// set is used.
        /// </summary>
        private ICollection<Guid> getTreatmentUnitGuidsFromSimulationGuid()
        {
            using (ResultDbContext context = _dbInfo.CreateResultContext())
            {
                return context.TreatmentUnits
                    .Where(tu => tu.SimulationGuid == _sourceSimulation.SimulationGuid)
                    .Select(tu => tu.TreatmentUnitGuid).ToHashSet();
            }
        }

        /// <summary>
        /// Subscribes to the template's events only while classifying and unsubscribes in finally,
        /// even on an exception. Excluded domains and domains with no units are dropped; their keys
        /// are copied with ToList first, because removing while enumerating the keys would throw.
        /// Returns null on cancel.
        /// </summary>
        private IDictionary<ForestDomain, IList<TreatmentUnitInfo>> getTreatmentUnitsPerForestDomain(
            ICollection<TreatmentUnitInfo> tUnitInfos)
        {
            try
            {
                _activeTemplate.StatusChanged += _activeTemplate_StatusChanged;
                _activeTemplate.WorkChanged += _activeTemplate_WorkChanged;
                _activeTemplate.ProgressChanged += _activeTemplate_ProgressChanged;
                _domainClassificationCancelled = false;
                IDictionary<ForestDomain, IList<TreatmentUnitInfo>> domainTUnitDict =
                    _activeTemplate.EvaluateForestDomains(
                        _project, tUnitInfos, false
);

                if (_domainClassificationCancelled)
                    return null;

                foreach (var key in domainTUnitDict.Keys.Where(key =>
                             key.Excluded || key.TreatmentUnitCount == 0).ToList())
                {
                    domainTUnitDict.Remove(key);
                }

                return domainTUnitDict;
            }
            finally
            {
                _activeTemplate.StatusChanged -= _activeTemplate_StatusChanged;
                _activeTemplate.WorkChanged -= _activeTemplate_WorkChanged;
                _activeTemplate.ProgressChanged -= _activeTemplate_ProgressChanged;
            }
        }

        private ICollection<TreatmentUnitInfo> getTreatmentUnitInfos(ICollection<Guid> treatmentUnitGuids)
        {
            return _forestManager.GetTreatmentUnitInfos(treatmentUnitGuids);
        }

        /// <summary>
        /// Rebuilds one stored alternative of a unit. It picks the temporary and felling control
        /// categories from the names recorded per period and resolves them through a selector. It
        /// then either lets the generator recalculate with the stored proposals or replays the
        /// proposals and grows the unit directly. Finally it truncates the program to the source
        /// horizon and saves it with the alternative's proportion.
        /// </summary>
        private void recreateTreatmentProgram(TreatmentProgramGenerator tpg, Forest.TreatmentUnit tUnit,
            ForestDomain domain, IList<TreatmentInfo> treatments,
            int altNo, bool pastHorizon,
            Simulation targetSimulation, Simulation oldSimulation, double proportion)
        {
            // Names are ordered by period, so ["A","A","B"] makes "A" the temporary category and
            // "B" the felling category; an empty list leaves both to the fallbacks below.
            List<string> ccData = getControlCategoryNamesForForestDomain(oldSimulation.SimulationGuid,
                                     tUnit.TreatmentUnitGuid, altNo);
            IControlCategory tempControlCategory = null;
            IControlCategory fellingControlCategory = null;
            IControlCategory nextRegenControlCategory = null;
            var projControlCategories = _project.GetItems<ControlCategory>().ToList();
            if (ccData.Any())
            {
                tempControlCategory = projControlCategories.FirstOrDefault(cc => cc.Name == ccData.First());
                fellingControlCategory =
                    projControlCategories.FirstOrDefault(cc => cc.Name == ccData.Last());


            }

            // Falls back to the domain's first connection when no name matched a project category.
            if (tempControlCategory == null)
                tempControlCategory = domain.ControlCategoryConnections[0].ControlCategory;

            if (fellingControlCategory == null)
            {
                //the selected cc was removed from the forest domain - find another
                var defCC = projControlCategories.FirstOrDefault(cc => cc.Guid ==
                                                                           domain.ControlCategoryConnections[0]
                                                                               .Generation2CategoriesGuids[0]);

                fellingControlCategory = defCC ?? tempControlCategory;
            }

            // A single temporary-to-felling connection, so the selector can resolve only this pair
            // for the unit.
            var ccC = new ControlCategoryConnection( 
                (ControlCategory)tempControlCategory, null, [fellingControlCategory.Guid]
            );
            ControlCategoryConnection[] ccCons =
            {
                ccC
            };
            var controlCategory =
                new ControlCategorySelector(_project, new List<Forest.TreatmentUnit> { tUnit },
                    ccCons).ControlCategoriesFor(tUnit.TreatmentUnitGuid);
            // The selector's answer replaces both categories chosen above.
            tempControlCategory = controlCategory.First().Generation1Category;
            fellingControlCategory = controlCategory.First().Generation2Categories.First();
            // Next regeneration uses the first project category flagged as the domain-settings
            // default; this may be null.
            nextRegenControlCategory = projControlCategories.FirstOrDefault(cc => cc.DomainSettingsDefault);

            TreatmentUnitEngine tuEngine = new TreatmentUnitEngine(tempControlCategory);
            tuEngine.TreatmentProposalSource = TreatmentProposalSource.ManualScheduling;

            TreatmentProgram tp;

            tUnit.ForestDomain = domain;
            // With period midpoints the time axis is 0.5 * 5 = 2.5, otherwise 5.
            bool headerI = oldSimulation.PeriodMidPoint;
            double periodLength = 5;
            double[] tAxis = headerI ? new[] { 0.5 * periodLength } : new[] { periodLength };
            // Static call made for every unit with the source's midpoint setting.
            PeriodHandler.UpdateSimulationParametersStrategic(headerI);

            // Update the treatment unit with control category and program
            tUnit.TreatmentControlCategory = tempControlCategory;


            TreatmentProposalCollection tps;
            bool shouldCalculateI;
            // Past-horizon treatments are all turned into proposals and replayed without
            // recalculation; otherwise proposals are limited to the source horizon and the
            // generator recalculates.
            if (pastHorizon)
            {
                tps = TreatmentProposalManager.CreateProposals(treatments);
                shouldCalculateI = false;
            }
            else
            {
                tps = TreatmentProposalManager.CreateProposals(treatments, true,
                    _sourceSimulation.NoOfPlanningPeriods);
                shouldCalculateI = true;
            }

            if (ProgramBase.IsRegionalApplication())
            {
                // shouldCalculate cannot be true here or STORM will run 2 x 5 times
                shouldCalculateI = false;
            }

            // Proposals are attached only when there are any; an empty set leaves the unit without
            // manual proposals.
            if (tps != null && tps.Count > 0)
            {
                tUnit.AddTreatmentProposal(TreatmentProposalSource.ManualScheduling, tps);
            }

            if (shouldCalculateI)
            {

                // Enforced manual proposals are expected to give a single program, so more than
                // one is rejected.
                var tPrograms =
                    tpg.GenerateTreatmentPrograms(tUnit, controlCategory.ToList(),
                        domain.DomainSettingsCategory);

                if (tPrograms.Count > 1)
                    throw new Exception("More than 1 program created");

                tp = tPrograms[0];

                // Stored only when the key was seeded, which means the unit is the parent of a
                // set-aside.
                if (_recentPrograms.ContainsKey(tUnit.TreatmentUnitGuid))
                    _recentPrograms[tUnit.TreatmentUnitGuid] = new FellingPrograms([tp]);
            }
            else
            {
                // Each fuel or stump flag is true only when its predicate is set and accepts the
                // temporary category.
                TreatmentProposalManager tpm = new TreatmentProposalManager(false, true,
                    tAxis, ForestFuelThinning != null && ForestFuelThinning(tempControlCategory),
                    ForestFuelSelection != null && ForestFuelSelection(tempControlCategory),
                    ForestFuelFinalFelling != null && ForestFuelFinalFelling(tempControlCategory),
                    StumpExtractionFinalFelling != null && StumpExtractionFinalFelling(tempControlCategory));

                //Regenerate with regeneration specification
                RegenerationSpecification regenSpec =
                    tempControlCategory.GetControlTable<TreatmentModelControlTable>()
                        .GetRegenerationSpecificationForTreatmentUnit(tUnit);
                // The unit is initialized with its regeneration specification and the time axis
                // before the proposals are applied.
                tuEngine.Initialize(tUnit, regenSpec, tAxis);

                tpm.ApplyTreatmentProposals(tUnit, tempControlCategory, fellingControlCategory, nextRegenControlCategory,
                    TreatmentProposalSource.ManualScheduling);

                // Create treatment program
                TpgControlTable ccDataTest = tempControlCategory.GetControlTable<TpgControlTable>();
                // Even-aged (shelterwood/seed-tree) management is used when the category has no
                // TpgControlTable.
                var tManag = ccDataTest == null
                    ? TreatmentManagement.EvenAged
                    : ccDataTest.ManagementSystem;
                // Grows period by period; for example, a horizon of 20 grows until CurrentPeriod
                // reaches 19.
                while (tUnit.CurrentPeriod < _sourceSimulation.NoOfPlanningPeriods - 1)
                {
                    tuEngine.Grow(tUnit);
                }
                tp = new TreatmentProgram(tUnit, _newSimulation.ResultTypes, tManag);
                if (_recentPrograms.ContainsKey(tUnit.TreatmentUnitGuid))
                    _recentPrograms[tUnit.TreatmentUnitGuid] = new FellingPrograms([tp]);

            }

            // Cuts results beyond the source horizon before the program is marked best and saved;
            // the proportion is the alternative's share, which is 1.0 for simulation sources.
            truncateTreatmentProgram(tp, oldSimulation.NoOfPlanningPeriods);
            tp.BestProgram = true;
            tp.Proportion = proportion;
            // Save the treatment program
            targetSimulation.SaveTreatmentProgram(tp);
        }


        /// <summary>
        /// Gets the control category names that were used for the treatment unit at the time of the input simulation
        /// </summary>
        private List<string> getControlCategoryNamesForForestDomain(Guid simulationGuid, Guid treatmentUnitGuid, int altNo)
        {
            // Joins each period's stored control category number to its name; periods without
            // forest domain data are skipped, so the list can be empty.
            return _dbInfo.UsingResultContext(context =>
                (from r in context.Results where r.SimulationGuid == simulationGuid && r.TreatmentUnitGuid == treatmentUnitGuid && r.AlternativeNo == altNo 
                 && r.ResultForestDomainData!=null  orderby r.Period
                 join cc in context.ControlCategories on r.ResultForestDomainData.TreatmentControlCategory equals cc.ControlCategoryNo
                 select cc.ControlCategoryName).ToList());

        }


        /// <summary>
        /// Truncates the results of the reproduced treatment program to the given number of periods
        /// </summary>
        private TreatmentProgram truncateTreatmentProgram(TreatmentProgram program, int length)
        {
            // Example: 25 results with length 20 removes indices 20 to 24; with 20 or fewer
            // results nothing is removed.
            var toRemove = program.Results.Count - length;
            if (toRemove > 0)
            {
                program.Results.RemoveRange(length, toRemove);
            }

            return program;
        }

        private ICollection<TreatmentUnitAlternative> getAlternativesForTreatmentUnits()
        {
            using ResultDbContext context = _dbInfo.CreateResultContext();

            // Optimization rows carry the alternative number and its proportion, cast from the
            // stored type to double.
            if (_container.ProgramType == ResultType.Optimization)
            {
                var tUnitPrograms = from or in
                    context.OptimizationResults where or.OptimizationGuid == _container.Guid
                    select
                        new TreatmentUnitAlternative(or.TreatmentUnitGuid, or.AlternativeNo,
                            (double)or.Proportion);
                return tUnitPrograms.ToList();
            }

            if (_container.ProgramType == ResultType.Simulation)
            {
                // Simulation units always map to alternative 1 with proportion 1.0.
                var tUnitPrograms =
                    from tu in context.TreatmentUnits
                    where tu.SimulationGuid == _container.Guid
                    select new TreatmentUnitAlternative(tu.TreatmentUnitGuid, 1, 1.0);
                return tUnitPrograms.ToList();
            }
            // Any other program type yields no alternatives, so no unit is replayed.
            return [];
        }
    }
}
