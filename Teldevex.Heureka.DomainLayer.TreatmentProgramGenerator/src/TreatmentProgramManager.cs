using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;

using Teldevex.Heureka.BaseLayer;

using Teldevex.Heureka.DomainLayer.ValueModel;

using Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation;

using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.CarbonAndNitrogen;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.NatureConservation;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Checkerboard;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.Properties;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    /// <summary>
    /// Handles the generation of treatment programs
    /// </summary>
    public class TreatmentProgramManager : ILongRunningOperation, IBackgroundOperation
    {
        private readonly IProject _project;
        private readonly Simulation _simulation;
        private readonly AnalysisArea _analysisArea;
        private readonly OutputWindowPane _pane;
        private readonly ForestDomainTemplate _activeTemplate;
        /// <summary>
        /// Worker thread count read once at construction; a value of 1 forces the serial path, and
        /// the value also divides the unit count when block sizes are computed.
        /// </summary>
        private readonly int _parallelization;
        /// <summary>
        /// Set to false at the start of a run and to true just before _simulation.Save, so
        /// _simulation_ResultsSaved reports saves during the save as steps and any earlier ones as
        /// work.
        /// </summary>
        private bool _saving;

        /// <summary>
        /// Written by the template event handlers from the Cancel flag their subscribers return,
        /// and read once EvaluateForestDomains returns.
        /// </summary>
        private bool _domainClassificationCancelled;
        /// <summary>
        /// Created per run with the total number of units across all domains; only the managed pass
        /// increments it.
        /// </summary>
        private ProgressCounter _progress;
        /// <summary>
        /// Time of the last progress line; reset at the start of each block-set call and whenever
        /// manageBlocks runs.
        /// </summary>
        private DateTime _lastProgressPrintTime;
        /// <summary>
        /// True during the managed pass and false during the set-aside pass; it controls both
        /// incrementing _progress and appending the percentage to progress lines.
        /// </summary>
        private bool _countAndShowProgress;
        /// <summary>
        /// Keys are parent unit Guids that runDomain registers with a null value; when a unit whose
        /// own Guid is a key gets its programs, they are stored here as FellingPrograms so
        /// set-aside children can look them up. Cleared before saving.
        /// </summary>
        private readonly Dictionary<Guid, FellingPrograms> _recentPrograms;
        /// <summary>
        /// Parent Guids of edge-zone or within-stand set-asides whose control table marks that zone
        /// as dependent and gives it a treatment type other than None.
        /// </summary>
        private readonly HashSet<Guid> _ncParents;

        /// <summary>
        /// Create the manager
        /// </summary>
        /// <param name="project">The project</param>
        /// <param name="analysisArea">The analysis area</param>
        public TreatmentProgramManager(IProject project, AnalysisArea analysisArea, Simulation simulation)
        {
            if (project == null)
                throw new ArgumentNullException(nameof(project));
            if (simulation == null)
                throw new ArgumentNullException(nameof(simulation));
            if (analysisArea == null)
                throw new ArgumentNullException(nameof(analysisArea));

            // All log lines of a run, including progress and failure messages, go to this pane.
            _pane = OutputWindow.Instance.GetPane(@"Treatment Program Generation");
            _analysisArea = analysisArea;
            _simulation = simulation;
            // setupSimulation reads only _analysisArea and _simulation, so it must run after those
            // two are assigned; _project can come later.
            setupSimulation();
            _project = project;
            // The active template supplies the forest domain classification and its step count
            // used in getTreatmentUnitsPerForestDomain.
            _activeTemplate = ProjectItemLoader<ForestDomainTemplate>.FindItem(_project, @"Active", true);

            // The default control category's final-felling pricelist decides the optimization
            // name: without one a generic first-program name is used, with one the name is Max NPV
            // plus the simulation type.
            var pricelist = ControlCategory.GetDefault(_project, ControlCategoryType.ControlCategory).GetPricelist(TreatmentType.FinalFelling, false);
            if (pricelist == null)
            {
                _simulation.CreateOptimization(@"First treatment program");
            }
            else
            {
                _simulation.CreateOptimization(@"Max NPV - " + _simulation.SimulationType);
            }

            // Stored once here, while the MaxNumberOfThreads check in the parallel branch reads
            // the settings at run time.
            _parallelization = AppSettingsManager.Settings<PerformanceSettings>().GetNumberOfThreads();
            _recentPrograms = new Dictionary<Guid, FellingPrograms>();
            _ncParents = new HashSet<Guid>();
        }


        /// <summary>
        /// Copies planning horizon, discount rate (converted to decimal), period midpoint, random
        /// seed and the area itself into the simulation.
        /// </summary>
        private void setupSimulation()
        {
            _simulation.NoOfPlanningPeriods = _analysisArea.PlanningHorizon;
            _simulation.DiscountRate = (decimal)_analysisArea.DiscountRate;
            _simulation.PeriodMidPoint = _analysisArea.PeriodMidth;
            _simulation.RandomSeed = _analysisArea.RandomSeed;
            _simulation.AnalysisArea = _analysisArea;
        }

        /// <summary>
        /// Generate the treatment programs
        /// </summary>
        public void GenerateTreatmentPrograms()
        {
            // Declared outside the try so that finally can remove litter logs; it stays null if
            // the run returns or fails before the flattened list is built.
            List<TreatmentUnitInfo> treatmentUnitsInAnalysis = null;
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                _pane.Clear();
                _pane.Activate();

                _pane.OutputString(Resources.TreatmentProgramManager_startingTPG, DateTime.Now.ToShortTimeString());
                if (_parallelization > 1)
                {
                    _pane.OutputString(Resources.TreatmentProgramManager_runningTPGparallellOnNThreads, _parallelization);
                }

                _saving = false;
                // Kept subscribed for the whole run; finally removes it on every exit path,
                // including early returns and exceptions.
                _simulation.ResultsSaved += _simulation_ResultsSaved;

                // Example: with MaxPeriods 20, units are loaded for 35 periods, while saved
                // programs are later truncated back to 20.
                int maxPeriods = _analysisArea.MaxPeriods + 15; // Must all all trees to have dead, so that an open field can be found on the whole plot to accomodate regeneration clusters!!
                _analysisArea.CopyTreatmentUnit = null;
                //clear cache so that heights are recalcuated 
                StormConfigurationHandler.ClearCache();

                // Template events are forwarded only while domains are evaluated; the handlers
                // turn them into this manager's events and capture cancellation.
                _activeTemplate.StatusChanged += _activeTemplate_StatusChanged;
                _activeTemplate.WorkChanged += _activeTemplate_WorkChanged;
                _activeTemplate.ProgressChanged += _activeTemplate_ProgressChanged;

                IDictionary<ForestDomain, IList<TreatmentUnitInfo>> treatmentUnitsPerForestDomain = getTreatmentUnitsPerForestDomain();

                _activeTemplate.StatusChanged -= _activeTemplate_StatusChanged;
                _activeTemplate.WorkChanged -= _activeTemplate_WorkChanged;
                _activeTemplate.ProgressChanged -= _activeTemplate_ProgressChanged;

                // Null means classification was cancelled or checkerboard verification refused the
                // settings; empty means no domain kept any units. Either way the run ends without
                // saving.
                if (treatmentUnitsPerForestDomain == null || treatmentUnitsPerForestDomain.Count == 0)
                {
                    _pane.OutputString(Resources.TreatmentProgramManager_NoTreatmentUnitsInForestDomains, DateTime.Now.ToShortTimeString());
                    return;
                }
                // Counts only domains that have units; this feeds NumberOfBigSteps, so three such
                // domains give 3 * 4 + 2 = 14 big steps.
                _maxSteps = treatmentUnitsPerForestDomain.Count(kv => kv.Value.Count > 0);

                // The flattened list outlives the per-domain lists cleared below and is used for
                // litter finalization and cleanup.
                treatmentUnitsInAnalysis = treatmentUnitsPerForestDomain.Values.SelectMany(t => t).ToList();
                int totalCount = treatmentUnitsInAnalysis.Count;
                
                if (totalCount > 0)
                {
                    _progress = new ProgressCounter(totalCount);
                    #region Generate TPs for treatment units in forest domains
                    foreach (ForestDomain domain in treatmentUnitsPerForestDomain.Keys)
                    {
                        // runDomain returns true on cancellation; the run stops here without
                        // calling Save, even for domains already completed.
                        if (runDomain(treatmentUnitsPerForestDomain[domain], domain, maxPeriods))
                        {
                            _pane.OutputString(Resources.TreatmentProgramManager_TPGcancelledAt, DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString());
                            return;
                        }
                        // Clearing the finished domain's list drops its unit references before the
                        // next domain is loaded.
                        treatmentUnitsPerForestDomain[domain].Clear();
                    }

                    if (AppSettingsManager.Settings<LogFileSettings>().LogLitter)
                    {
                        LitterLogger.Finalize(treatmentUnitsInAnalysis, _simulation);
                    }

                    #endregion
                }

                // The program cache and parent set are emptied before the save so they hold no
                // program objects while it runs.
                _recentPrograms.Clear();
                _ncParents.Clear();
                // From here on, ResultsSaved events count as steps, and the status announces
                // ResultTypes.Count steps for the save.
                _saving = true;
                OnStatusChanged(Resources.TreatmentProgramManager_Saving, _simulation.ResultTypes.Count);
                _simulation.Save();

                // Whole seconds, truncated by the int cast.
                int duration = (int)stopwatch.Elapsed.TotalSeconds;
                _pane.OutputString(Resources.TreatmentProgramManager_TPGcompletedAt, DateTime.Now.ToShortTimeString(), duration);
            }
            catch (Exception e)
            {
                // Elapsed time is shown as whole minutes plus the seconds remainder, so 125 s
                // appears as 2 and 5; the exception is then rethrown with its original stack.
                _pane.OutputString(Resources.TreatmentProgramManager_GenerateTreatmentPrograms_TPGfaliedAt, (int)stopwatch.Elapsed.TotalMinutes, stopwatch.Elapsed.Seconds);
                _pane.OutputString(e.Message);
                throw;
            }
            finally
            {
                _simulation.ResultsSaved -= _simulation_ResultsSaved;
                // Per-unit litter logs are removed after finalization or failure, but only when
                // litter logging is on and the flattened list was built.
                if (AppSettingsManager.Settings<LogFileSettings>().LogLitter && treatmentUnitsInAnalysis != null)
                {
                    LitterLogger.RemoveLogsForTreatmentUnits(treatmentUnitsInAnalysis);
                }
            }
        }

        /// <summary>
        /// Returns true only when cancelled. While holding _loadingTreatmentUnitsLock it loads the
        /// units, splits off set-asides, registers parent entries, sorts and builds the first
        /// selector; generation then runs outside the lock, managed units first and set-aside units
        /// second.
        /// </summary>
        private bool runDomain(IList<TreatmentUnitInfo> treatmentUnitsInDomain, ForestDomain domain, int maxPeriods)
        {
            // An empty list loads nothing and reports not cancelled.
            if (!treatmentUnitsInDomain.Any())
            {
                return false;
            }

            IList<ControlCategoryConnection> ccc = domain.ControlCategoryConnections;
            IControlCategory domainSettings = domain.DomainSettingsCategory;
            // A domain without a settings category or without connections is a configuration
            // error, thrown before any unit is loaded.
            if (domainSettings == null || ccc.Count == 0)
            {
                throw new HeurekaConfigurationErrorException(Resources.TreatmentProgramManager_Invalid_control_exception);
            }

            // The domain's connections act as the first-generation categories for the managed
            // pass; the set-aside pass replaces this list.
            List<IControlCategoryPerGeneration> gen1ControlCategory = new List<IControlCategoryPerGeneration>(ccc);
            ControlCategorySelector ccs;
            List<TreatmentUnit> tuToApplyManagement;
            List<TreatmentUnit> tuWithoutManagement;
            bool cancelled;

            lock (_loadingTreatmentUnitsLock)
            {
                OnStatusChanged(Resources.TreatmentProgramManager_Loading_title + domain.Name, treatmentUnitsInDomain.Count);
                tuToApplyManagement = _analysisArea.GetForestManager().GetTreatmentUnits((ICollection<TreatmentUnitInfo>)treatmentUnitsInDomain, maxPeriods);
                OnStatusChanged(Resources.TreatmentProgramManager_Loading_title2 + domain.Name, treatmentUnitsInDomain.Count);

                #region Setup NC

                // This domain's nature conservation table drives both the allocation and which
                // parents get registered below.
                NatureConservationControlTable ncTable = (NatureConservationControlTable)domainSettings.GetControlTable(typeof(NatureConservationControlTable), true);

                NatureConservationAllocator allocator = new NatureConservationAllocator(ncTable, null);
                // SetAside returns the set-aside units through tuWithoutManagement and returns
                // true if CancelFunc reported cancellation while it ran.
                cancelled = allocator.SetAside(tuToApplyManagement, out tuWithoutManagement, CancelFunc);
                if (cancelled)
                {
                    // Returning from inside the lock statement still releases the lock.
                    return true;
                }

                // Each set-aside unit that has a parent and a relation to it makes the parent's
                // Guid a _recentPrograms key, so the parent's programs are stored when they are
                // generated.
                foreach (TreatmentUnit tu in tuWithoutManagement)
                {
                    if (tu.ParentTreatmentUnitGuid.HasValue)
                    {
                        if (tu.SetAsideType != SetAsideType.NoRelation)
                        {
                            if (!_ncParents.Contains(tu.ParentTreatmentUnitGuid.Value))
                            {
                                // && binds tighter than ||, so either zone condition alone
                                // qualifies, for example an edge zone with EdgeZoneDependent true
                                // and EdgeZoneTreatmentType other than None.
                                if (tu.SetAsideType == SetAsideType.EdgeZone && ncTable.EdgeZoneDependent && ncTable.EdgeZoneTreatmentType != TreatmentType.None ||
                                    tu.SetAsideType == SetAsideType.WithinStand && ncTable.InnerStandDependent && ncTable.InnerStandTreatmentType != TreatmentType.None)
                                {
                                    _ncParents.Add(tu.ParentTreatmentUnitGuid.Value);
                                }
                            }

                            // The indexer adds the key or resets an existing entry to null, so
                            // several children of one parent leave a single entry.
                            _recentPrograms[tu.ParentTreatmentUnitGuid.Value] = null;
                        }
                    }
                }

                #endregion

                // Sorting uses TreatmentUnit's own comparison, which sets block order and the
                // first and last names shown in progress lines.
                tuToApplyManagement.Sort();
                tuWithoutManagement.Sort();

                // The selector is built over the managed units and is later queried per unit Guid
                // through ControlCategoriesFor.
                ccs = new ControlCategorySelector(_project, tuToApplyManagement, gen1ControlCategory);

                _countAndShowProgress = true;
                OnStatusChanged(Resources.TreatmentProgramManager_Generating_treatment_programs + domain.Name, tuToApplyManagement.Count);

                // Units are unloaded after the selector is built; the subset step refills those
                // whose IsPredictionUnitsLoaded is false when their block comes up.
                foreach (TreatmentUnit tu in tuToApplyManagement)
                {
                    tu.OwningArea.UnloadTreatmentUnits();
                }
            }
            
            // The managed pass runs before the set-aside pass, so a parent handled here has its
            // programs stored by the time its children are generated.
            cancelled = generateTreatmentProgramsForTreatmentUnits(domain, domainSettings, tuToApplyManagement, ccs);
            if (cancelled)
            {
                return true;
            }

            // The set-aside pass neither increments _progress nor shows a percentage.
            _countAndShowProgress = false;
            OnStatusChanged(Resources.TreatmentProgramManager_Generating_NC + domain.Name, tuWithoutManagement.Count);
            if (tuWithoutManagement.Count > 0)
            {
                // First throws InvalidOperationException if the domain has no connection of
                // category type ControlCategory.
                ControlCategoryConnection firstConnection = ccc.First(cc => cc.ControlCategory.CategoryType == ControlCategoryType.ControlCategory); 

                // The one-item list from getNatureConservationCategory is wrapped in a new
                // connection with a cloned forest domain, the same target area list and a Guid
                // list holding only the clone's Guid.
                gen1ControlCategory = new List<IControlCategoryPerGeneration>(
                    getNatureConservationCategory(firstConnection.ControlCategory).Select(c =>
                        new ControlCategoryConnection((ControlCategory)c, firstConnection.ForestDomain.Clone(), firstConnection.TargetAreaList, new List<Guid> { c.Guid })).ToList());

                ccs = new ControlCategorySelector(_project, tuWithoutManagement, gen1ControlCategory);
                cancelled = generateTreatmentProgramsForTreatmentUnits(domain, domainSettings, tuWithoutManagement, ccs);
            }

            // False when there were no set-aside units.
            return cancelled;
        }

        private object _progressPrintLock = new object();

        private static PropertyChangedEventHandler GetEventHandler(object classInstance, string eventName)
        {
            Type type = classInstance.GetType();
            FieldInfo eventField = null;
            while (eventField == null)
            {
                eventField = type.GetField(eventName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField);
                if (type.BaseType == null)
                    break;
                if (eventField == null)
                    type = type.BaseType;
            }

            var eventDelegate = (PropertyChangedEventHandler)eventField.GetValue(classInstance);
            if (eventDelegate == null)
            {
                return null;
            }

            return eventDelegate;
        }

        /// <summary>
        /// Returns true when cancelled. It splits the units into blocks of treatmentUnitsAtATime
        /// and runs the blocks either serially with one shared generator or as parallel ranges,
        /// each with its own generator.
        /// </summary>
        private bool generateTreatmentProgramsForTreatmentUnits(ForestDomain domain, IControlCategory domainSettingsCategory, IList<TreatmentUnit> treatmentUnits, ControlCategorySelector controlCategorySelector)
        {
            _lastProgressPrintTime = DateTime.Now;
            // Integer division: 40 units on 8 threads give 5, and 6 units on 8 threads give 0,
            // before HMath.MinMax bounds the value with 1 and 5.
            int treatmentUnitsAtATime = HMath.MinMax(1, treatmentUnits.Count / _parallelization, 5);

            // An empty list reports not cancelled.
            if (treatmentUnits.Count == 0)
            {
                return false;
            }

            // Runs serially when one block already covers every unit or only one thread is
            // configured.
            if (treatmentUnitsAtATime >= treatmentUnits.Count || _parallelization == 1)
            {
                // Running TPG serial

                TreatmentProgramGenerator programGenerator = new TreatmentProgramGenerator(
                            _analysisArea.PeriodMidth,
                            _analysisArea.UseTreatmentProposals,  _analysisArea.MaxPeriods, _analysisArea.MaxNumPrograms, 
                            _simulation.ResultTypes,
                            _analysisArea.ForestDb);
                // In the serial path, program events only feed WorkChanged; cancellation is read
                // through Cancelled inside generateTreatmentPrograms.
                programGenerator.ProgramGenerated += (o, e) => OnWorked(e);

                // Example: 23 units in blocks of 5 start at 0, 5, 10, 15 and 20, and the last
                // block takes Math.Min(5, 3) = 3 units.
                for (int nextTreatmentUnit = 0; nextTreatmentUnit < treatmentUnits.Count; nextTreatmentUnit += treatmentUnitsAtATime)
                {
                    bool cancelled = generateTreatmentProgramsForSubsetOfTreatmentUnits(
                        programGenerator,
                        domain,
                        domainSettingsCategory,
                        treatmentUnits,
                        nextTreatmentUnit,
                        Math.Min(treatmentUnitsAtATime, treatmentUnits.Count - nextTreatmentUnit),
                        controlCategorySelector);
                    
                    // The finished block's slots are nulled in the caller's list so it keeps no
                    // references to them.
                    for (int i = nextTreatmentUnit; i < treatmentUnits.Count && i < nextTreatmentUnit + treatmentUnitsAtATime; i++)
                    {
                        treatmentUnits[i] = null;
                    }

                    if (cancelled)
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                // Running TPG parallell
                 try
                {
                    CultureInfo ci = Thread.CurrentThread.CurrentUICulture; // Keep to reset child threads

                    // One token is shared by all ranges; either a program event with Cancel set or
                    // a cancelled block cancels it.
                    CancellationTokenSource cts = new CancellationTokenSource();

                    (AppSettingsManager.Settings<PerformanceSettings>().MaxNumberOfThreads == 0
                            ? Partitioner.Create(0, treatmentUnits.Count, treatmentUnitsAtATime).AsParallel()
                            : Partitioner.Create(0, treatmentUnits.Count, treatmentUnitsAtATime).AsParallel()
                                .WithDegreeOfParallelism(_parallelization))
                        .WithCancellation(cts.Token)
                        .ForAll(range =>
                        {
                            // Each range sets the caller's UI culture before it formats any
                            // resource strings.
                            Thread.CurrentThread.CurrentUICulture = ci;

                            // Ranges that start after cancellation return without loading
                            // anything.
                            if (cts.IsCancellationRequested)
                            {
                                return;
                            }

                            // Each range builds its own generator, so no generator is shared
                            // between threads.
                            TreatmentProgramGenerator programGenerator = new TreatmentProgramGenerator(_analysisArea.PeriodMidth,
                                _analysisArea.UseTreatmentProposals, _analysisArea.MaxPeriods, _analysisArea.MaxNumPrograms,
                                _simulation.ResultTypes, _analysisArea.ForestDb);

                            // Besides forwarding to WorkChanged, a subscriber's Cancel here
                            // cancels the token for all ranges.
                            programGenerator.ProgramGenerated += (o, e) =>
                            {
                                OnWorked(e);
                                if (e.Cancel)
                                {
                                    cts.Cancel();
                                }
                            };

                            // range.Item1 is inclusive and Item2 exclusive, so their difference is
                            // the block size; Partitioner.Create(0, 23, 5) yields (0,5), (5,10),
                            // (10,15), (15,20) and (20,23).
                            bool cancelled = generateTreatmentProgramsForSubsetOfTreatmentUnits(
                                programGenerator,
                                domain,
                                domainSettingsCategory,
                                treatmentUnits,
                                range.Item1,
                                (range.Item2 - range.Item1),
                                controlCategorySelector);
                            
                            for (int i = range.Item1; i<range.Item2;i++)
                            {
                                treatmentUnits[i] = null;
                            }

                            // Cancelling the token makes PLINQ throw OperationCanceledException
                            // out of ForAll.
                            if (cancelled)
                            {
                                cts.Cancel();
                            }
                        });
                }
                catch (OperationCanceledException)
                {
                    // The thrown cancellation becomes the true "cancelled" result.
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns a one-item list holding a clone of the category whose TpgControlTable
        /// ManagementSystem is set to None.
        /// </summary>
        private IList<IControlCategory> getNatureConservationCategory(IControlCategory gen1ControlCategory)
        {
            IControlCategory clone = gen1ControlCategory.Clone();
            TpgControlTable controlTable = (TpgControlTable)clone.GetControlTable(typeof(TpgControlTable), true);
            controlTable.ManagementSystem = TreatmentManagement.None;
            return new List<IControlCategory> { clone };
        }

        /// <summary>
        /// Copies up to noOfTreatmentUnitsAtATime units, starting at nextTreatmentUnit and stopping
        /// at the list end, into its own list and nulls their slots. It then loads, generates and
        /// cleans up that subset and returns true if generation was cancelled.
        /// </summary>
        private bool generateTreatmentProgramsForSubsetOfTreatmentUnits(
            TreatmentProgramGenerator tpg,
            ForestDomain domain,
            IControlCategory domainSettingsCategory,
            IList<TreatmentUnit> treatmentUnits,
            int nextTreatmentUnit, 
            int noOfTreatmentUnitsAtATime,
            ControlCategorySelector controlCategorySelector)
        {
            List<TreatmentUnit> tuSubSet = new List<TreatmentUnit>();
            for (int i = nextTreatmentUnit; i < treatmentUnits.Count && i < nextTreatmentUnit + noOfTreatmentUnitsAtATime; i++)
            {
                tuSubSet.Add(treatmentUnits[i]);
                treatmentUnits[i] = null;
            }

            // Only units whose prediction units are not yet loaded are filled.
            _analysisArea.GetForestManager().FillTreatmentUnits(tuSubSet.Where(tu => !tu.IsPredictionUnitsLoaded).ToList());

            // Settings are read on each call; the reduction changes the loaded prediction units of
            // this subset.
            if (AppSettingsManager.Settings<PerformanceSettings>().ReducePredictionUnits)
            {
                // NOTE Do not save these reduced PUs
                UnitOrganizer.SelectPredictionUnitsByRandom(tuSubSet,
                    AppSettingsManager.Settings<PerformanceSettings>().PredictionUnitProportion,
                    AppSettingsManager.Settings<PerformanceSettings>().MaxPredictionUnits);
            }

            // NOTE Do not load Eventlist or anything else

            bool cancelled = generateTreatmentPrograms(tpg, tuSubSet, domain, controlCategorySelector, domainSettingsCategory);


            // Cleanup runs for every unit in the subset before the cancellation result is
            // returned, so cancelled blocks are released too.
            foreach (TreatmentUnit tu in tuSubSet)
            {
                tu.ClearResults();
                foreach (PredictionUnit pu in (List<PredictionUnit>)tu.PredictionUnits)
                {
                    pu.UnsubscribeEvents();
                }
            }

            if (cancelled)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the template's domain evaluation and returns null when it was cancelled or the
        /// checkerboard settings check failed; otherwise it removes excluded domains and domains
        /// with no treatment units.
        /// </summary>
        private IDictionary<ForestDomain, IList<TreatmentUnitInfo>> getTreatmentUnitsPerForestDomain()
        {
            #region Local functions

            // These two local functions give the checkerboard verifier each category's management
            // system and its keep-as-separate flag.
            TreatmentManagement getManagementSystem(IControlCategory cc)
            {
                return cc.GetControlTable<TpgControlTable>().ManagementSystem;
            }

            bool checkerboardRemainSeparate(IControlCategory cc)
            {
                return cc.GetControlTable<TpgControlTable>().CheckerboardKeepAsSeparate;
            }

            #endregion

            // The status announces the template's own step count for the evaluation.
            OnStatusChanged(Resources.TreatmentProgramManager_EvaluatingForestDomains, _activeTemplate.NumberOfBigSteps);

            // Reset before evaluation, because the template handlers may set it while
            // EvaluateForestDomains runs.
            _domainClassificationCancelled = false;
            IDictionary<ForestDomain, IList<TreatmentUnitInfo>> treatmentUnitsPerForestDomain = _activeTemplate.EvaluateForestDomains(_project, true, true);
            
            if (_domainClassificationCancelled)
            {
                return null;
            }

            if (!CheckerboardAllocator.VerifyForestDomainSettingsWithDialog(_activeTemplate, getManagementSystem, checkerboardRemainSeparate))
            {
                return null;
            }

            
            // Keys are copied with ToList first, because removing from a dictionary while
            // enumerating its Keys throws InvalidOperationException.
            foreach (ForestDomain key in treatmentUnitsPerForestDomain.Keys.Where(key => key.Excluded || key.TreatmentUnitCount == 0).ToList())
            {
                treatmentUnitsPerForestDomain.Remove(key);
            }

            return treatmentUnitsPerForestDomain;
        }

        /// <summary>
        /// Forwards template progress as work and records the subscriber's Cancel.
        /// </summary>
        private void _activeTemplate_ProgressChanged(object sender, CancelEventArgs e)
        {
            OnWorked(e);
            _domainClassificationCancelled = e.Cancel;
        }

        private void _activeTemplate_WorkChanged(object sender, CancelEventArgs e)
        {
            OnWorked(e);
            _domainClassificationCancelled = e.Cancel;
        }

        /// <summary>
        /// A template status change becomes a step on ProgressChanged; a fresh CancelEventArgs
        /// means only this manager's subscribers can set Cancel.
        /// </summary>
        private void _activeTemplate_StatusChanged(object sender, StatusEventArgs e)
        {
            CancelEventArgs ce = new CancelEventArgs();
            OnStepped(ce);
            _domainClassificationCancelled = ce.Cancel;
        }

        /// <summary>
        /// Forwards save progress as steps during the final save and as work otherwise, passing the
        /// same args so a subscriber's Cancel reaches the simulation.
        /// </summary>
        private void _simulation_ResultsSaved(object sender, CancelEventArgs e)
        {
            if (_saving)
            {
                OnStepped(e);
            }
            else
            {
                OnWorked(e);
            }
        }

        private void OnStatusChanged(string status, int steps)
        {
            StatusChanged?.Invoke(this, new StatusEventArgs(status, steps));
        }

        /// <summary>
        /// For each unit it generates programs, adds reserve programs, saves the list, stores it
        /// for registered parents and checks cancellation. Unit names are grouped into blocks for
        /// progress lines, and the method returns true as soon as cancellation is seen.
        /// </summary>
        private bool generateTreatmentPrograms(TreatmentProgramGenerator programGenerator, IEnumerable<TreatmentUnit> treatmentUnits, ForestDomain domain, ControlCategorySelector controlCategorySelector, IControlCategory domainSettingsCategory)
        {
            string currentBlockStart = null;
            string currentBlockEnd = null;

            #region Local functions

            // Prints only when both block names are non-blank, then starts a new block at the next
            // unit and resets the print timer; currentBlockEnd is left to be overwritten.
            void manageBlocks()
            {
                if (!string.IsNullOrWhiteSpace(currentBlockStart) && !string.IsNullOrWhiteSpace(currentBlockEnd))
                {
                    ShowProgress(currentBlockStart, currentBlockEnd);
                }

                currentBlockStart = null;
                _lastProgressPrintTime = DateTime.Now;
            }

            #endregion

            // Throws InsufficientMemoryException before work starts if roughly 100 MB cannot be
            // reserved. Mono has no memory gate (its MemoryFailPoint throws
            // NotImplementedException), so there the work starts at once.
            using (Type.GetType("Mono.Runtime") == null ? new MemoryFailPoint(100) : null)
            {
                programGenerator.ProgramGenerated += (o, e) => OnWorked(e);

                foreach (TreatmentUnit tu in treatmentUnits)
                {
                    // The block start is taken from the first unit after each print, while the end
                    // follows every unit, including skipped ones.
                    if (currentBlockStart == null)
                    {
                        currentBlockStart = tu.Description;
                    }
                    currentBlockEnd = tu.Description;

                    // Impediment-only units are logged and skipped; they do not advance _progress.
                    if (tu.IsImpedimentOnly)
                    {
                        _pane.OutputString(tu.Description + Resources.TreatmentProgramManager_generateTreatmentPrograms_tpgSkippedForTu_NoPunits);
                        continue;
                    }

                    try
                    {
                        // Domain and horizon are set on the unit before generation reads it.
                        tu.ForestDomain = domain;
                        tu.PlanningHorizon = _analysisArea.MaxPeriods;

                        IEnumerable<IControlCategoryPerGeneration> controlCategoryGenerationSteps = controlCategorySelector.ControlCategoriesFor(tu.TreatmentUnitGuid);

                        FellingPrograms fellingPrograms = null;
                        // Only edge-zone or within-stand children with a registered parent get the
                        // parent's programs; the value is still null if the parent has not been
                        // generated yet.
                        if (tu.ParentTreatmentUnitGuid.HasValue && 
                            (tu.SetAsideType == SetAsideType.EdgeZone || tu.SetAsideType == SetAsideType.WithinStand) && 
                            _recentPrograms.ContainsKey(tu.ParentTreatmentUnitGuid.Value))
                        {
                            fellingPrograms = _recentPrograms[tu.ParentTreatmentUnitGuid.Value];
                        }

                        IList<TreatmentProgram> programs = programGenerator.GenerateTreatmentPrograms(tu, controlCategoryGenerationSteps.ToList(), domainSettingsCategory, fellingPrograms);

                        // Cancelled raises ProgressChanged and reports whether any subscriber set
                        // Cancel.
                        if (Cancelled())
                        {
                            return true;
                        }

                        // Include reserve programs if there are less than maximum number of programs
                        programs = programs.Concat(programGenerator.GetReserveProgramsForTreatmentUnit(tu).Take(_analysisArea.MaxNumPrograms - programs.Count)).OrderByDescending(program => program.NetPresentValue).ToList();

                        // Before saving, reserve programs fill up to MaxNumPrograms: with 10
                        // allowed and 7 generated, Take(3) adds at most three, a zero or negative
                        // count adds none, and the combined list is sorted by descending
                        // NetPresentValue.
                        saveProgramsInSimulation(programs);

                        // Only parents registered by runDomain store their programs, and the lock
                        // serializes these writes from parallel ranges.
                        if (_recentPrograms.ContainsKey(tu.TreatmentUnitGuid))
                        {
                            FellingPrograms fp = new FellingPrograms(programs);
                            lock (_recentPrograms)
                            {
                                _recentPrograms[tu.TreatmentUnitGuid] = fp;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Wraps any failure with the unit's description and keeps the original as
                        // the inner exception.
                        throw new Exception(string.Format(@"TPG Error for treatment unit {0}: {1}", tu.Description, e.Message), e);
                    }

                    // A second check after saving lets a cancel raised during the save stop the
                    // loop before the next unit.
                    if (Cancelled())
                    {
                        return true;
                    }

                    if (_countAndShowProgress)
                    {
                        _progress.Increment();
                    }

                    // The lock is shared by all workers, so at most one prints and resets the
                    // timer once 30 seconds have passed since the last line.
                    lock (_progressPrintLock)
                    {
                        // note that if ParallelizationMode.DataParallelism.AssignByRanges is used, printing happens in after each TPG has been created - not when TUs are done
                        if ((DateTime.Now - _lastProgressPrintTime).TotalSeconds > 30)
                        {
                            manageBlocks();
                        }
                    }
                }

                // At the end of a call, a line is printed if more than 5 seconds have passed since
                // the last one; faster calls print nothing here.
                lock (_progressPrintLock)
                {
                    if ((DateTime.Now - _lastProgressPrintTime).TotalSeconds > 5)
                    {
                        manageBlocks();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each program is saved as its Truncated(MaxPeriods) form rather than as generated.
        /// </summary>
        private void saveProgramsInSimulation(IList<TreatmentProgram> programs)
        {
            foreach (TreatmentProgram program in programs)
            {
                _simulation.SaveTreatmentProgram(program.Truncated(_analysisArea.MaxPeriods));
            }
        }

        /// <summary>
        /// Polls ProgressChanged subscribers, whereas CancelFunc polls WorkChanged subscribers.
        /// </summary>
        private bool Cancelled()
        {
            CancelEventArgs ce = new CancelEventArgs();
            OnStepped(ce);  
            return ce.Cancel;
        }

        /// <summary>
        /// Shows a single name when the block held one unit and a first-to-last range otherwise,
        /// with memory in megabytes, plus the percentage only during the managed pass.
        /// </summary>
        private void ShowProgress(string first, string last)
        {          
            long ram = CurrentMemoryUsage();
            string progress = first == last
                                  ? string.Format(Resources.TreatmentProgramManager_TreatmentProgramsGeneratedFor_0_1, first.Trim(), ram)
                                  : string.Format(Resources.TreatmentProgramManager_TreatmentProgramsGeneratedFor_0_1_2, first.Trim(), last.Trim(), ram);


            if (_countAndShowProgress)
            {
                progress += string.Format(Resources.TreatmentProgramManager_Progress_percent, _progress.Progress);
            }

            _pane.OutputString(progress);
        }

        /// <summary>
        /// WorkingSet64 is divided by 1024 squared, that is 1048576, with integer division, so
        /// 1,610,612,736 bytes are reported as 1536.
        /// </summary>
        private static long CurrentMemoryUsage()
        {
            return Process.GetCurrentProcess().WorkingSet64 / (int)Math.Pow(1024, 2);
        }

        private void OnStepped(CancelEventArgs e)
        {
            ProgressChanged?.Invoke(this, e);
        }

        private void OnWorked(CancelEventArgs e)
        {
            WorkChanged?.Invoke(this, e);
        }

        private bool CancelFunc()
        {
            CancelEventArgs ce = new CancelEventArgs();
            OnWorked(ce);
            return ce.Cancel;
        }

        #region Implementation of IBackgroundOperation
/// <summary>
/// Four steps per domain with units plus two; before any run, _maxSteps is 1 and this gives 6.
/// </summary>
public int NumberOfBigSteps
{
get
{
return _maxSteps * 4 + 2;
}
}

private int _maxSteps = 1;
/// <summary>
/// Tell the UI that a status change has occurred
/// (i.e. what is happening right now)
/// </summary>
public event EventHandler<StatusEventArgs> StatusChanged;

/// <summary>
/// Subscribers cancel the run by setting Cancel on the args they receive.
/// </summary>
public event CancelEventHandler ProgressChanged;

public event CancelEventHandler WorkChanged;

/// <summary>
/// Runs the whole generation synchronously on the calling thread.
/// </summary>
public void DoWork()
{
GenerateTreatmentPrograms();
}

/// <summary>
/// Taken only in runDomain, around loading, allocation, sorting and selector setup.
/// </summary>
private object _loadingTreatmentUnitsLock = new object();

#endregion


    }


}
