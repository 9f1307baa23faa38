/*
 * Builds tactical treatment programs for the stands of an analysis area and saves them to a
 * simulation. GenerateTreatmentPrograms groups treatment units by forest domain, then runDomain
 * processes each domain's units in ranges, one after another or in parallel. For each unit and
 * control category, a first program from TreatmentProgramGenerator becomes a tactical alternative.
 * The first treatment of that alternative is shifted across the tactical years, and each variant
 * is grown through the PeriodHandler breakpoints and turned into a program. Duplicates are dropped
 * and the highest-NPV program is flagged before saving. A Cancel set on ProgressChanged or
 * WorkChanged makes each method return true up the chain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.NatureConservation;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Checkerboard;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.Properties;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    /// <summary>
    /// One instance serves one run over one analysis area. The progress counter, the
    /// classification-cancel flag and the per-unit alternative dictionaries are fields shared by
    /// every method and by the parallel ranges of runDomain.
    /// </summary>
    public class TacticalTreatmentProgramManager : ILongRunningOperation, IBackgroundOperation
    {
        /// <summary>
        /// Raised with a status text and the number of steps expected for the new phase, such as
        /// the unit count of a domain.
        /// </summary>
        public event EventHandler<StatusEventArgs> StatusChanged;
        public int NumberOfBigSteps
        {
            // Three fixed steps plus three per forest domain of the active template, so 4 domains
            // give 15. It reads _activeTemplate, which the constructor looks up by name.
            get { return 3 + _activeTemplate.ForestDomains.Count * 3; }
        }

        /// <summary>
        /// Raised once per big step: after each domain, on template status changes during
        /// classification, and on each ResultsSaved of the simulation. A handler that sets Cancel
        /// stops the run.
        /// </summary>
        public event CancelEventHandler ProgressChanged;

        /// <summary>
        /// Raised per treatment unit and per generated tactical program, and during classification.
        /// Setting Cancel makes the current loop return true.
        /// </summary>
        public event CancelEventHandler WorkChanged;

        private readonly IProject _project;
        private readonly Simulation _simulation;
        /// <summary>
        /// Keyed by treatment unit guid. Element 0 is copied to TreatmentUnit.Area and element 1 to
        /// AdjustedAreaFactor in generateTreatmentProgramsFor. When non-null it also turns off the
        /// nature conservation set-aside.
        /// </summary>
        IDictionary<Guid, double[]> _treatmentUnitAreas;
        /// <summary>
        /// Tactical alternatives keyed by original treatment unit guid. It is a
        /// ConcurrentDictionary because parallel ranges replace entries in
        /// generateTreatmentProgramsForSubset.
        /// </summary>
        IDictionary<Guid, ICollection<TreatmentUnitAlternative>> _treatmentUnitTreatments;
        /// <summary>
        /// Alternatives keyed by original unit guid. They are read only by the EmptyProgram pass
        /// through getBestTreatmentsWithNoTreatmentsInTacticalPeriod.
        /// </summary>
        IDictionary<Guid, TreatmentUnitAlternative> _alternativeWithoutTreatments;
        /// <summary>
        /// Null when the short constructor is used. That null selects classification of the whole
        /// project by the active template, and it picks the error message when no units are found.
        /// </summary>
        List<Guid> _treatmentUnitGuids;
        readonly AnalysisArea _analysisArea;
        private readonly OutputWindowPane _pane;
        private readonly ForestManager _forestManager;
        private readonly ForestDomainTemplate _activeTemplate;
        private readonly ReadOnlyCollection<Type> _resultTypes;
        /// <summary>
        /// Read once per call of generateTreatmentPrograms into a local, which is also forced on
        /// for a unit that has no tactical entry.
        /// </summary>
        bool _generateEmptyProgram;
        private readonly int _periodLengthTactical;
        private readonly int _planningHorizon;
        /// <summary>
        /// At least 1, checked in the constructor. Together with _periodLengthTactical it gives the
        /// tactical end year, for example 3 periods of 1 year.
        /// </summary>
        private readonly int _nbTacticalPeriods;
        private readonly int _nbAdditionalPeriods;
        /// <summary>
        /// When true, decision points sit half a tactical period in. This adds one period to counts
        /// and half a period length to years.
        /// </summary>
        private bool _periodMiddle;
        /// <summary>
        /// Same half-period shift for the 5-year source periods. It is used by getNumPeriods and
        /// passed to the even-aged generator for empty programs.
        /// </summary>
        private bool _sourcePeriodMiddle;
        /// <summary>
        /// When true, getWiggleRange keeps the shifted first treatment inside the 5-year period
        /// that holds it. Otherwise the shift spans all tactical years.
        /// </summary>
        private readonly bool _lockToStrategic5YearPeriod;
        /// <summary>
        /// Decides whether a unit is grown to near _targetPeriods before creating its program, or
        /// only to the tactical end and then extended by a generator.
        /// </summary>
        private bool _isFullProgramInformationAvailable;
        /// <summary>
        /// Created once the total unit count is known and incremented by every range, so its
        /// Progress text covers all domains.
        /// </summary>
        private ProgressCounter _progress;
        /// <summary>
        /// Number of periods units are grown and generated for. A unit's MaxPeriod is raised to it
        /// when lower.
        /// </summary>
        private readonly int _targetPeriods;
        /// <summary>
        /// Set by the template event handlers while domains are classified, and checked after the
        /// verification dialog.
        /// </summary>
        private bool _domainClassificationCancelled;
        /// <summary>
        /// Thread count from PerformanceSettings. In runDomain it is the divisor for the range
        /// size, and a value of 1 forces the sequential path.
        /// </summary>
        private readonly int _parallelization;
        private TreatmentUnit _currentTreatmentUnit;
        /// <summary>
        /// Years past the tactical end within which a first thinning or final felling still counts
        /// as early. It is also the step a failed proposal is moved by when one tactical period
        /// would pass the end.
        /// </summary>
        private const int _extendedYearsToSearch = 5;
        #region public methods

        /// <summary>
        /// Creates a compatible pare ot PlanVis and TPG calculations
        /// </summary>
        public TacticalTreatmentProgramManager(IProject project, AnalysisArea analysisArea, int nbTacticalPeriods, int nbAdditionalResultPeriods, int periodLengthTactical, bool periodMiddle, Simulation simulation, IDictionary<Guid, double[]> treatmentUnitAreas, IDictionary<Guid, ICollection<TreatmentUnitAlternative>> treatments, IDictionary<Guid, TreatmentUnitAlternative> alternativesWithoutTactical, bool sourcePeriodMid, bool lockToStrategic5YearPeriod, int sourcePeriods, bool fullPrograms)
            : this(project, analysisArea, nbTacticalPeriods, nbAdditionalResultPeriods, periodLengthTactical, periodMiddle, simulation)
        {
            // The chained constructor has already run. This body then overrides
            // _sourcePeriodMiddle, _targetPeriods and _planningHorizon that it set.
            if (treatmentUnitAreas == null)
            {
                throw new ArgumentNullException("treatmentUnitAreas");
            }
            _treatmentUnitAreas = treatmentUnitAreas;
            // A non-null list selects the path that loads these units first and then classifies
            // them into domains.
            _treatmentUnitGuids = treatmentUnitAreas.Keys.ToList();
            if (treatments == null)
            {
                _treatmentUnitTreatments = new ConcurrentDictionary<Guid, ICollection<TreatmentUnitAlternative>>();
            }
            else
            {
                // The entries are copied, so replacing a unit's entry later leaves the caller's
                // dictionary unchanged. Parallel ranges can write to the copy concurrently.
                _treatmentUnitTreatments = new ConcurrentDictionary<Guid, ICollection<TreatmentUnitAlternative>>(treatments);
            }
            if (alternativesWithoutTactical == null)
            {
                _alternativeWithoutTreatments = new ConcurrentDictionary<Guid, TreatmentUnitAlternative>();
            }
            else
            {
                _alternativeWithoutTreatments = new ConcurrentDictionary<Guid, TreatmentUnitAlternative>(alternativesWithoutTactical);
            }
            // Taken as is; generateTreatmentProgramsForSubset may still pass true for a single
            // unit once it has built an alternative.
            _isFullProgramInformationAvailable = fullPrograms;
            // Must be assigned before getNumPeriods, which reads it.
            _sourcePeriodMiddle = sourcePeriodMid;
            // With 20 source periods, sourcePeriodMid true, 2 tactical periods of 1 year and
            // periodMiddle true, the result is 2 + 1 + ceil((102.5 - 2.5) / 5) = 23.
            _targetPeriods = getNumPeriods(sourcePeriods);
            // One less than the target count, so in the example above 22. It becomes the horizon
            // used when loading units.
            _planningHorizon = _targetPeriods - 1;
            _lockToStrategic5YearPeriod = lockToStrategic5YearPeriod;
        }

        /// <summary>
        /// Counts the tactical periods, plus one when mid-period, and then the 5-year periods
        /// needed to go from the tactical decision year to the end year of the source programs. The
        /// count is rounded up so the source end is always covered.
        /// </summary>
        private int getNumPeriods(int sourcePeriods)
        {
            double sourceYear = (sourcePeriods * 5) + (_sourcePeriodMiddle ? 2.5 : 0);
            double decisionYear = (_nbTacticalPeriods * _periodLengthTactical) + (_periodMiddle ? _periodLengthTactical * 0.5 : 0);
            int noOfPeriods = (int)Math.Ceiling((sourceYear - decisionYear) / 5.0);
            return _nbTacticalPeriods + (_periodMiddle ? 1 : 0) + noOfPeriods;
        }

        public TacticalTreatmentProgramManager(IProject project, AnalysisArea analysisArea, int nbTacticalPeriods, int nbAdditionalResultPeriods, int periodLengthTactical, bool periodMiddle, Simulation simulation)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            if (analysisArea == null)
            {
                throw new ArgumentNullException("analysisArea");
            }
            // The default control category must hold a final-felling price list without falling
            // back on default values. Otherwise construction fails with an ArgumentNullException
            // named "Pricelist".
            if (ControlCategory.GetDefault(project).GetPricelist(TreatmentType.FinalFelling, useDefaultValuesIfMissing: false) == null)
            {
                throw new ArgumentNullException("Pricelist");
            }
            if (simulation == null)
            {
                throw new ArgumentNullException("simulation");
            }

            if (nbTacticalPeriods <= 0)
            {
                throw new ArgumentOutOfRangeException("nbTacticalPeriods", Resources.TacticalTreatmentProgramManager_planningHorizonMustBeAtLeast);
            }

            // All progress and result text of the run goes to this output pane, which
            // GenerateTreatmentPrograms clears at start.
            _pane = OutputWindow.Instance.GetPane("Treatment Program Generation");
            _analysisArea = analysisArea;
            _nbTacticalPeriods = nbTacticalPeriods;
            // Tactical plus additional periods plus one when mid-period. For 3, 10 and true this
            // gives 14.
            _planningHorizon = nbTacticalPeriods + nbAdditionalResultPeriods + (periodMiddle ? 1 : 0);
            _periodLengthTactical = periodLengthTactical;
            // Additional 5-year result periods after the tactical ones. It appears in every
            // horizon computation below.
            _nbAdditionalPeriods = nbAdditionalResultPeriods;
            _periodMiddle = periodMiddle;
            _simulation = simulation;

            _treatmentUnitTreatments = new ConcurrentDictionary<Guid, ICollection<TreatmentUnitAlternative>>();
            _alternativeWithoutTreatments = new ConcurrentDictionary<Guid, TreatmentUnitAlternative>();
            // setupSimulation reads _analysisArea and _simulation, so it must follow their
            // assignment.
            setupSimulation();
            _resultTypes = simulation.ResultTypes;
            _project = project;
            // The inventory years limit the units only where the areas have them; without, the
            // analysis area's years are this year's and would leave out every older stand.
            _forestManager = _analysisArea.HasInventoryYears ? new ForestManager(_analysisArea.ForestDb, _analysisArea.MinYear, _analysisArea.MaxYear) : new ForestManager(_analysisArea.ForestDb);
            // The template named "Active" supplies the forest domains. NumberOfBigSteps,
            // classification and verification all rely on it.
            _activeTemplate = ProjectItemLoader<ForestDomainTemplate>.FindItem(_project, "Active", true);
            // One more than the planning horizon, so 15 for the example above.
            _targetPeriods = nbTacticalPeriods + nbAdditionalResultPeriods + (periodMiddle ? 1 : 0) + 1;
            _sourcePeriodMiddle = periodMiddle;
            // Registers an optimization named after the simulation type on the simulation.
            _simulation.CreateOptimization("Max NPV - " + _simulation.SimulationType.ToString());
            _parallelization = AppSettingsManager.Settings<PerformanceSettings>().GetNumberOfThreads();
        }


        /// <summary>
        /// Copies the planning horizon, discount rate (converted to decimal) and mid-point flag of
        /// the analysis area onto the simulation, and links the two.
        /// </summary>
        private void setupSimulation()
        {
            _simulation.NoOfPlanningPeriods = _analysisArea.PlanningHorizon;
            _simulation.DiscountRate = (decimal)_analysisArea.DiscountRate;
            _simulation.PeriodMidPoint = _analysisArea.PeriodMidth;
            _simulation.AnalysisArea = _analysisArea;
        }

        /// <summary>
        /// Returns true when the run stops early: on cancellation, when the verification dialog is
        /// declined, or when classification of a given unit list yields null. Returns false after
        /// every domain has run and the simulation has been saved. Exceptions propagate after the
        /// event handler is removed.
        /// </summary>
        public bool GenerateTreatmentPrograms()
        {
            try
            {
                _pane.Clear();
                _pane.Activate();
                _pane.OutputString(Resources.TreatmentProgramManager_startingTPG, DateTime.Now.ToShortTimeString());
                // Reports the thread count only when ranges may run in parallel.
                if (_parallelization > 1)
                {
                    _pane.OutputString(Resources.TreatmentProgramManager_runningTPGparallellOnNThreads, _parallelization);
                }
                var sw = Stopwatch.StartNew();
                // Forwards each ResultsSaved of the simulation as a big step. It is removed in the
                // finally block so a later run does not add a second handler.
                _simulation.ResultsSaved += _simulation_ResultsSaved;
                _analysisArea.CopyTreatmentUnit = null;
                // This manager fills the unit data in generateTreatmentProgramsFor, while
                // _forestManager only loads the units.
                var forestManager = _analysisArea.GetForestManager();
                // Period lookups in growing and rounding use the PeriodHandler layout, so it is
                // set before any unit is loaded.
                updatePeriodHandler();
                OnStatusChanged(Resources.TreatmentProgramManager_LoadingTus, 1);

                int tunitCount;
                Func<ForestDomain, List<TreatmentUnit>> treatmentUnitsFor;
                // treatmentUnitsFor loads or returns one domain's units on demand, and tunitCount
                // sizes the progress counter.
                var forestDomains = getFuncForTreatmentUnitsPerDomain(out treatmentUnitsFor, out tunitCount);
                // Null comes only from classification of a given unit list.
                if (forestDomains == null)
                {
                    return true;
                }
                if (tunitCount == 0)
                {
                    // The text tells whether the project had no units at all or the given guids
                    // matched none.
                    throw new Exception(_treatmentUnitGuids == null ? Resources.TacticalTreatmentProgramManager_No_treatment_units : Resources.TacticalTreatmentProgramManager_Treatment_units_not_found);
                }
                // Lets the user confirm the template's management and checkerboard settings. The
                // two method groups read them from each control category; a refusal ends the run
                // with true.
                if (!CheckerboardAllocator.VerifyForestDomainSettingsWithDialog(_activeTemplate,
                    getManagementSystem,
                    checkerboardRemainSeparate))
                {
                    return true;
                }
                // Set during classification when a template event was cancelled.
                if (_domainClassificationCancelled)
                {
                    return true;
                }
                // Progress is counted against the total unit count, including units of domains
                // that are skipped later.
                _progress = new ProgressCounter(tunitCount);
                StormConfigurationHandler.ClearCache();
                foreach (var domain in forestDomains)
                {
                    // A true result means a range was cancelled. The run stops without saving.
                    if (runDomain(domain, treatmentUnitsFor, forestManager))
                    {
                        return true;
                    }

                    // One big step per finished domain. A Cancel stops before the simulation is
                    // saved.
                    var e = new CancelEventArgs();
                    OnStepped(e);
                    if (e.Cancel)
                    {
                        return true;
                    }

                }
                OnStatusChanged(Resources.TreatmentProgramManager_savingPrograms, 1);
                // Programs were handed to SaveTreatmentProgram unit by unit; this persists them
                // once all domains are done.
                _simulation.Save();
                var elapsed = (int)sw.Elapsed.TotalSeconds;
                _pane.OutputString(Resources.TreatmentProgramManager_TPGcompletedAt, DateTime.Now.ToShortTimeString(), elapsed);
            }
            finally
            {
                _simulation.ResultsSaved -= _simulation_ResultsSaved;
            }
            return false;
        }

        /// <summary>
        /// Writes the tactical period layout into the shared PeriodHandler. It is called at start,
        /// after each TreatmentProgramGenerator run in generateTreatmentProgramsForSubset, and in
        /// createProgram for checkerboards, because every later period lookup depends on it.
        /// </summary>
        private void updatePeriodHandler()
        {
            PeriodHandler.UpdateSimulationParametersTactical(_nbTacticalPeriods, _periodLengthTactical, _periodMiddle, _sourcePeriodMiddle);
        }

        /// <summary>
        /// When true, the EmptyProgram pass runs for every unit. When false, it runs only for units
        /// with no tactical entry.
        /// </summary>
        public bool GenerateEmptyProgram
        {
            get { return _generateEmptyProgram; }
            set { _generateEmptyProgram = value; }
        }

        #endregion

        #region private methods


        /// <summary>
        /// Returns the domains to run and, through out parameters, a loader per domain and the
        /// total unit count. Without a guid list the template classifies stand information of the
        /// whole project and units are loaded per domain later. With a list, all units are loaded
        /// and classified at once.
        /// </summary>
        private IEnumerable<ForestDomain> getFuncForTreatmentUnitsPerDomain(out Func<ForestDomain, List<TreatmentUnit>> treatmentUnitsFor, out int tunitCount)
        {
            int planningHorizon = _planningHorizon;

            if (_treatmentUnitGuids == null)
            {
                var treatmentUnitInfosPerForestDomain = getTreatmentUnitInfosPerForestDomain();

                // Counted before excluded and empty domains are removed below, so their units are
                // included in the progress total.
                tunitCount = treatmentUnitInfosPerForestDomain.Values.Sum(list => list.Count());
                var result = treatmentUnitInfosPerForestDomain.Keys;

                // Units are loaded only when runDomain asks for the domain. Each call loads them
                // anew from the stand information.
                treatmentUnitsFor = fd => getTreatmentUnits(treatmentUnitInfosPerForestDomain[fd], planningHorizon);

                // ToList takes the keys first, so the dictionary is not changed while it is being
                // enumerated. Excluded domains and domains with no units are dropped.
                foreach (var key in treatmentUnitInfosPerForestDomain.Keys.Where(key => key.Excluded || key.TreatmentUnitCount == 0).ToList())
                {
                    treatmentUnitInfosPerForestDomain.Remove(key);
                }
                return result;
            }
            else
            {
                var treatmentUnitsPerForestDomain = getTreatmentUnitsPerForestDomain();
                if (treatmentUnitsPerForestDomain == null)
                {
                    // No count and no loader. GenerateTreatmentPrograms returns before using
                    // either.
                    tunitCount = 0;
                    treatmentUnitsFor = null;
                    return null;
                }
                tunitCount = treatmentUnitsPerForestDomain.Values.Sum(list => list.Count());
                var result = treatmentUnitsPerForestDomain.Keys;

                // Each call returns a new list, so runDomain can sort and null entries without
                // touching the dictionary's list.
                treatmentUnitsFor = fd => treatmentUnitsPerForestDomain[fd].ToList();
                return result;
            }
        }

        private IDictionary<ForestDomain, IList<TreatmentUnitInfo>> getTreatmentUnitInfosPerForestDomain()
        {
            // The step count announced is the template's own NumberOfBigSteps.
            OnStatusChanged(Resources.TreatmentProgramManager_EvaluatingForestDomains, _activeTemplate.NumberOfBigSteps);
            return assignTreatmentUnitsToForestDomains();
        }

        private IDictionary<ForestDomain, IList<TreatmentUnit>> getTreatmentUnitsPerForestDomain()
        {
            var allTreatmentUnits = getTreatmentUnits(_treatmentUnitGuids, _planningHorizon);
            // The step count announced is the number of units loaded.
            OnStatusChanged(Resources.TreatmentProgramManager_EvaluatingForestDomains, allTreatmentUnits.Count);
            return assignTreatmentUnitsToForestDomains(allTreatmentUnits);
        }

        /// <summary>
        /// Asks for one more period when decision points are mid-period, so a horizon of 14 loads
        /// 15 periods.
        /// </summary>
        private List<TreatmentUnit> getTreatmentUnits(ICollection<TreatmentUnitInfo> treatmentUnitInfos, int planningHorizon)
        {
            return _forestManager.GetTreatmentUnits(treatmentUnitInfos, planningHorizon + (_periodMiddle ? 1 : 0));
        }

        /// <summary>
        /// Loads the areas for the guids and flattens their selected treatment units into one list.
        /// The horizon is passed unchanged.
        /// </summary>
        private List<TreatmentUnit> getTreatmentUnits(List<Guid> treatmentUnitGuids, int planningHorizon)
        {
            return _forestManager.GetAreas(treatmentUnitGuids, planningHorizon)
                .SelectMany(a => a.SelectedTreatmentUnits).ToList(); ;
        }

        /// <summary>
        /// Processes one domain: validates its categories, loads its units, applies nature
        /// conservation set-aside, and then generates programs over ranges of units. Returns true
        /// when cancelled. Several failures of parallel ranges are rethrown as one exception whose
        /// message joins theirs.
        /// </summary>
        private bool runDomain(ForestDomain domain, Func<ForestDomain, List<TreatmentUnit>> treatmentUnitsFor, ForestManager forestManager)
        {
            var controlCategories = domain.ControlCategoryConnections;
            var domainSettingsCategory = domain.DomainSettingsCategory;
            // A domain needs a settings category and at least one control category connection.
            // Otherwise configuration is reported as invalid.
            if (domainSettingsCategory == null || controlCategories.Count == 0)
            {
                throw new HeurekaConfigurationErrorException(Resources.TreatmentProgramManager_Invalid_control_exception);
            }
            OnStatusChanged(Resources.TacticalTreatmentProgramManager_loading_treatmentunits + domain.Name, 1);
            var treatmentUnits = treatmentUnitsFor(domain);
            OnStatusChanged(Resources.TreatmentProgramManager_Generating_NC + domain.Name, treatmentUnits.Count);
            // Set-aside can be cancelled through CancelFunc, which raises WorkChanged.
            if (setAsideForNatureConservation(domain, treatmentUnits, CancelFunc))
            {
                return true;
            }
            // Each unit's owning area unloads its treatment units before generation.
            treatmentUnits.ForEach(tu => tu.OwningArea.UnloadTreatmentUnits());
            OnStatusChanged(Resources.TreatmentProgramManager_runningTPGforDomain + domain.Name, treatmentUnits.Count);
            var cts = new CancellationTokenSource();
            // Units per thread rounded up. With 10 units and 4 threads, 10 / 4 = 2 and a remainder
            // of 2 gives 3, so the ranges are 0-3, 3-6, 6-9 and 9-10. With 1 unit the size is 2,
            // so the sequential path is taken.
            int tuIntervalSize = Math.Max(1, treatmentUnits.Count / _parallelization);
            if (treatmentUnits.Count % _parallelization > 0)
            {
                tuIntervalSize++;
            }

            var cataegories = new List<IControlCategoryPerGeneration>(controlCategories);
            // Picks, per unit, which control category connections apply. One selector is shared by
            // all ranges.
            var controlCategorySelector = new ControlCategorySelector(_project, treatmentUnits, cataegories);
            // With a single range or a single thread, the list itself is processed, so its entries
            // are nulled in place.
            if (tuIntervalSize >= treatmentUnits.Count || _parallelization == 1)
            {
                if (generateTreatmentProgramsFor(domain, treatmentUnits, 0, treatmentUnits.Count, controlCategorySelector, domainSettingsCategory, forestManager))
                {
                    cts.Cancel();
                    return true;
                }
            }
            else
            {
                try
                {
                    // With MaxNumberOfThreads set to 0, the partitioner chooses its own range
                    // sizes and no degree of parallelism is set. Otherwise ranges of
                    // tuIntervalSize run on _parallelization threads.
                    var ranges = AppSettingsManager.Settings<PerformanceSettings>().MaxNumberOfThreads == 0
                        ? System.Collections.Concurrent.Partitioner.Create(0, treatmentUnits.Count).AsParallel()
                        : System.Collections.Concurrent.Partitioner.Create(0, treatmentUnits.Count, tuIntervalSize).AsParallel()
                            .WithDegreeOfParallelism(_parallelization);
                    ranges
                        .WithCancellation(cts.Token)
                        .ForAll(range =>
                        {
                            // Ranges that start after a cancellation do no work.
                            if (cts.IsCancellationRequested)
                                return;
                            // Each range receives its own copy of the list, so nulling its slots
                            // does not race with other ranges. range.Item2 - range.Item1 is the
                            // range length.
                            if (generateTreatmentProgramsFor(domain, treatmentUnits.ToList(), range.Item1, range.Item2 - range.Item1,
                                controlCategorySelector, domainSettingsCategory, forestManager))
                            {
                                // A cancelled range stops the others. WithCancellation then throws
                                // OperationCanceledException, caught below as a cancelled run.
                                cts.Cancel();
                            }
                        });
                }
                catch (OperationCanceledException)
                {
                    return true;
                }
                catch (AggregateException ae) // Loop through the inner exceptions.
                 {
                    // A single failure is rethrown as its own exception. Several are merged into
                    // one message, one line per failure.
                    if (ae.InnerExceptions.Count == 1)
                    {
                        throw ae.InnerExceptions[0];
                    }
                    throw new Exception(string.Join("\r\n", ae.InnerExceptions.Select(ie => ie.Message)));
                }
            }
            _pane.OutputString(Resources.TreatmentProgramManager_TPGcompletedForDomain + domain.Name);
            return false;
        }

        /// <summary>
        /// Takes the units in [nextTreatmentUnit, nextTreatmentUnit + stepCount) out of the list,
        /// fills their data, applies given areas and generates their programs. Returns true when
        /// cancelled.
        /// </summary>
        private bool generateTreatmentProgramsFor(ForestDomain domain, IList<TreatmentUnit> treatmentUnits, int nextTreatmentUnit, 
            int stepCount, ControlCategorySelector controlCategorySelector, IControlCategory domainSettingsCategory, ForestManager forestManager)
        {
            var currentTreatmentUnits = new List<TreatmentUnit>();
            // Stops at the list end, so the last shorter range, such as 9-10 of 10, is safe.
            for (int i = nextTreatmentUnit; i < treatmentUnits.Count && i < nextTreatmentUnit + stepCount; i++)
            {
                currentTreatmentUnits.Add(treatmentUnits[i]);
                // The slot is cleared once the unit is moved to the local list.
                treatmentUnits[i] = null;
            }

            forestManager.FillTreatmentUnits(currentTreatmentUnits);
            // Units found in the given area table get its area and adjusted area factor. Others
            // keep the values loaded.
            if (_treatmentUnitAreas != null)
            {
                foreach (var tu in currentTreatmentUnits)
                {
                    if (_treatmentUnitAreas.ContainsKey(tu.TreatmentUnitGuid))
                    {
                        tu.Area = _treatmentUnitAreas[tu.TreatmentUnitGuid][0];
                        tu.AdjustedAreaFactor = _treatmentUnitAreas[tu.TreatmentUnitGuid][1];
                    }
                }
            }
            return generateTreatmentProgramsForSubset(domain, currentTreatmentUnits, controlCategorySelector, domainSettingsCategory);
        }

        /// <summary>
        /// For each unit and each of its control categories, it builds one tactical alternative
        /// from a generated program. It then generates tactical variants, saves the best, reports
        /// progress and releases the unit. Returns true when a WorkChanged handler cancels.
        /// </summary>
        private bool generateTreatmentProgramsForSubset(ForestDomain domain, IList<TreatmentUnit> currentTreatmentUnits, ControlCategorySelector controlCategorySelector, IControlCategory domainSettingsCategory)
        {
            for (int tUnitIdx = 0; tUnitIdx < currentTreatmentUnits.Count; tUnitIdx++)
            {
                var currentTreatmentUnit = currentTreatmentUnits[tUnitIdx];
                // The domain is set on the unit before any engine or generator reads it.
                currentTreatmentUnit.ForestDomain = domain;
                List<TreatmentProgram> currentTreatmentUnitPrograms = new List<TreatmentProgram>();
                // Read before the loop below may add an entry for this unit, so it reflects only
                // alternatives given at construction.
                bool hasTactical = _treatmentUnitTreatments.ContainsKey(currentTreatmentUnit.OriginalTreatmentUnitGuid);
                string status;
                // Impediment-only units get no programs and are reported as having none.
                if (!currentTreatmentUnit.IsImpedimentOnly)
                {
                    foreach (var cc in controlCategorySelector.ControlCategoriesFor(currentTreatmentUnit.TreatmentUnitGuid))
                    {
                        var gen1cc = cc.Generation1Category;
                        // Copies RotationAgeAdjustFactor from the TPG table into the treatment
                        // table of the connection's own category before it is cloned.
                        syncTreatmentCcToTpgCc(gen1cc);
                        // The clone takes the changes below, so the connection's category keeps
                        // its own settings.
                        var gen2ccBase = gen1cc.Clone();
                        var gen2ccs = new List<IControlCategory>(cc.Generation2Categories);
                        // Without second-generation categories, the clone serves as the only one.
                        if (gen2ccs.Count == 0)
                        {
                            gen2ccs = new List<IControlCategory> { gen2ccBase };
                        }
                        currentTreatmentUnit.TreatmentControlCategoryArray[0] = gen2ccBase;
                        var prodCc = (ProductionModelControlTable)gen2ccBase.GetControlTable(typeof(ProductionModelControlTable), true);
        // Programs of this unit are grown with deterministic mortality, set on the clone only.
        prodCc.MortalityModel = MortalityImplementationType.Deterministic;


                        var tpgConfiguration = (TpgControlTable)gen2ccBase.GetControlTable(typeof(TpgControlTable), true);
                        var hasFullPrograms = _isFullProgramInformationAvailable;
                        // The clone feeds the first generator run. For non-checkerboard management
                        // it also becomes the unit tactical variants are built from.
                        TreatmentUnit checkerboardIndependentTu = currentTreatmentUnit.Clone();
                        TreatmentUnit tuToCreateAltPrograms;
                        if (tpgConfiguration.ManagementSystem == TreatmentManagement.Checkerboard)
                        {
                            // For checkerboard management, tactical variants are built from the
                            // first of the split units; CheckerboardKeepAsSeparate is passed to
                            // the split.
                            tuToCreateAltPrograms = CheckerboardAllocator.SplitTreatmentUnit(currentTreatmentUnit, tpgConfiguration.CheckerboardKeepAsSeparate)[0];
                        }
                        else
                        {
                            tuToCreateAltPrograms = checkerboardIndependentTu;
                        }

                        // Source 5-year periods covering the additional periods, the tactical
                        // years rounded up to 5, one for mid-period and one more. With 10
                        // additional periods, 3 tactical periods of 1 year and mid-period, this
                        // gives 10 + 1 + 1 + 1 = 13.
                        var source5YearPeriods = _nbAdditionalPeriods + (int)Math.Ceiling(_nbTacticalPeriods * _periodLengthTactical / 5.0) + (_periodMiddle ? 1 : 0) + 1;
                        // Checkerboard handling is turned off here because the split is done
                        // above. Only the current connection is passed.
                        IList<TreatmentProgram> alternativePrograms = new TreatmentProgramGenerator(_periodMiddle, false, source5YearPeriods, 20, _resultTypes, _analysisArea.ForestDb, gen2ccBase)
                        {
                            AutoCheckerboardUnitHandling = false
                        }.GenerateTreatmentPrograms(checkerboardIndependentTu, new[] { cc }, domain.DomainSettingsCategory);
                        //return back period handler to mixed until we rejigg the period handling and all that...
                        updatePeriodHandler();
                        // Stays null when no generated program has an early thinning or final
                        // felling, and then this category adds no programs.
                        TreatmentUnitAlternative firstTreatment = null;
                        if (alternativePrograms.Count > 0)
                        {
                            //foreach alternative program, add them to the cache and the follow generate treatment programs for it.
                            foreach (var program in alternativePrograms)
                            {
                                // A program qualifies when management is unmanaged, or when it has
                                // a thinning or final felling before the tactical end plus 5
                                // years. With a tactical end of 3.5, a thinning at year 8
                                // qualifies and one at 9 does not. Only the first qualifying
                                // program is used.
                                if ((tpgConfiguration.ManagementSystem == TreatmentManagement.Unmanaged
                                    || program.Treatments.Any(t => t.Year < getTacticalYear(_nbTacticalPeriods) + _extendedYearsToSearch
                                    && (TreatmentCollection.IsThinning(t.Treatment) || TreatmentCollection.IsFinalFelling(t.Treatment)))))
                                {
                                    // The alternative has proportion 1 and is keyed by the
                                    // original unit guid, which generateTreatmentPrograms looks
                                    // up.
                                    firstTreatment = new TreatmentUnitAlternative(currentTreatmentUnit.OriginalTreatmentUnitGuid, 1, 1);
                                    firstTreatment.SetTreatments(program.Treatments);
                                    // Replaces any given alternatives for this unit with this one.
                                    // Each range writes only its own units, so keys do not
                                    // collide.
                                    _treatmentUnitTreatments[currentTreatmentUnit.OriginalTreatmentUnitGuid] = new List<TreatmentUnitAlternative> { firstTreatment };
                                    // An alternative built here lets the unit be grown near the
                                    // target period before its program is created.
                                    hasFullPrograms = true;
                                    break;
                                }
                            }
                        }
                        if (firstTreatment != null)
                        {
                            try
                            {
                                // Passed as forceSingleProgram, so units that had given
                                // alternatives fall back to one forced program when no shifted
                                // variant succeeds.
                                bool hasAltTreatment = hasTactical;
                                var evenAgedPrograms = 
                                    generateTreatmentPrograms(tuToCreateAltPrograms, tpgConfiguration.ManagementSystem, gen2ccBase, gen2ccs, domainSettingsCategory, hasFullPrograms, hasAltTreatment);
                                // A null result is reported in the pane and the unit continues
                                // with the programs it has.
                                if (evenAgedPrograms == null)
                                {
                                    _pane.OutputString(currentTreatmentUnit.Description + Resources.TacticalTreatmentProgramManager_GenerateEvenAgedProgramsReturnedNull);
                                }
                                else
                                {
                                    currentTreatmentUnitPrograms.AddRange(evenAgedPrograms);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Wraps any failure with the unit description, so the failing
                                // stand is named in the message.
                                throw new Exception(Resources.TacticalTreatmentProgramManager_Program_exception + currentTreatmentUnit.Description, ex);
                            }
                        }
                    }
                }

                // Counted per unit, whether or not programs were made.
                _progress.Increment();
                if (currentTreatmentUnitPrograms.Count > 0)
                {
                    // Runs only with at least one program, which findBestProgramAndSave needs for
                    // its fallback.
                    findBestProgramAndSave(currentTreatmentUnitPrograms);
                    status = Resources.TreatmentProgramManager_ProgramsGeneratedForTu;
                }
                else
                {
                    status = Resources.TreatmentProgramManager_NoProgramsGeneratedForTu;
                }
                string progressReport = string.Format(Resources.TreatmentProgramManager_progress, status, currentTreatmentUnit.Description, _progress.Progress);
                _pane.OutputString(progressReport);
                // Results and the list slot are released right after saving, so only the unit in
                // progress holds simulation data.
                currentTreatmentUnit.ClearResults();
                currentTreatmentUnits[tUnitIdx] = null;
                // One work step per unit. A Cancel returns true before the next unit.
                var e = new CancelEventArgs();
                OnWorked(e);
                if (e.Cancel)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps the treatment model's rotation age factor equal to the TPG setting. It does
        /// nothing when either table is missing from the category.
        /// </summary>
        private void syncTreatmentCcToTpgCc(IControlCategory cc)
        {
            TreatmentModelControlTable treatmentCc = cc.GetControlTable<TreatmentModelControlTable>();
            TpgControlTable tpgCc = cc.GetControlTable<TpgControlTable>();
            if (tpgCc == null || treatmentCc == null)
            {
                return;
            }
            treatmentCc.RotationAgeAdjustFactor = tpgCc.RotationAgeAdjustFactor;
        }

        /// <summary>
        /// Uses the climate engine only when the category has a climate table with
        /// ApplyClimateResponse set; the current calendar year is passed. Otherwise it uses the
        /// plain engine.
        /// </summary>
        private TreatmentUnitEngine newEngine(IControlCategory cc, IControlCategory domainSettings)
        {
            var climateCc = (ClimateModelControlTable)cc.GetControlTable(typeof(ClimateModelControlTable), true);
            if (climateCc != null && climateCc.ApplyClimateResponse)
            {
                return new ClimateTreatmentUnitEngine(cc, domainSettings, null, DateTime.Now.Year, false);
            }
            return new TreatmentUnitEngine(cc, domainSettings, null);
        }
        /// <summary>
        /// Builds tactical programs for one unit. For each alternative, each ProgramLoopTypes pass
        /// and each second-generation category, the first treatment is shifted over the wiggle
        /// years. Each variant is grown on a clone, its proposals are applied at period
        /// breakpoints, and it is extended into a full program. Results are deduplicated by
        /// addProgram and, when AlwaysThinning is set, filtered to thinning programs.
        /// </summary>
        private IList<TreatmentProgram> generateTreatmentPrograms
            (
            TreatmentUnit treatmentUnit,
            TreatmentManagement management,
            IControlCategory gen1ControlCategory,
            IList<IControlCategory> gen2ControlCategories,
            IControlCategory domainSetting,
            bool fullProgramInfo,
            bool forceSingleProgram = false)
        {
            // Becomes true below for units without a tactical entry.
            bool generateEmptyPrograms = _generateEmptyProgram;
            var planvisGen1cc = (PlanVisTreatmentControlTable)gen1ControlCategory.GetControlTable(typeof(PlanVisTreatmentControlTable), true);
            var tpgConfiguration = (TpgControlTable)gen1ControlCategory.GetControlTable(typeof(TpgControlTable), true);
            int startPeriod = _periodMiddle ? 1 : 0;
            // Period lengths passed to the engine and to proposal managers; see
            // assignPeriodLengths.
            List<double> periodLengths = assignPeriodLengths(_nbTacticalPeriods, startPeriod);

            TreatmentUnitEngine treatmentEngine = newEngine(gen1ControlCategory, domainSetting);
            RegenerationSpecification regenerationSpecification = planvisGen1cc.GetRegenerationSpecificationForTreatmentUnit(treatmentUnit);

            // The engine is set up on the unit itself, and MaxPeriod is then raised so growth can
            // reach _targetPeriods.
            treatmentEngine.Initialize(treatmentUnit, regenerationSpecification, periodLengths, true, false);
            if (_targetPeriods > treatmentUnit.MaxPeriod)
            {
                treatmentUnit.IncreaseMaxPeriod(_targetPeriods);
            }
            ICollection<TreatmentUnitAlternative> tacticalTreatments = null;

            IList<TreatmentInfo> bestTacticalProgram = new List<TreatmentInfo>();
            // A unit with no entry gets an empty alternative list and turns on empty programs.
            if ((_treatmentUnitTreatments != null && !_treatmentUnitTreatments.TryGetValue(treatmentUnit.OriginalTreatmentUnitGuid, out tacticalTreatments)))
            {
                generateEmptyPrograms = true;
            }
            if (tacticalTreatments == null)
            {
                tacticalTreatments = new List<TreatmentUnitAlternative>();
            }
            else
            {
                // Iterates a copy, so replacing the dictionary entry concurrently does not change
                // this loop.
                tacticalTreatments = new List<TreatmentUnitAlternative>(tacticalTreatments);
            }
            TreatmentProgram bestEmptyProgram = null;
            List<TreatmentProgram> treatmentPrograms = new List<TreatmentProgram>();
            // End of the tactical years, for example 3.5. Shift ranges are capped to it and early
            // treatments are measured against it.
            double tacticalYears = getTacticalYear(_nbTacticalPeriods);
            // Upper bound of the last planning period. Treatments after it are ignored by
            // addProgram and the thinning checks.
            double planningHorizonYear = getPlanningHorizonYear(_nbTacticalPeriods, _nbAdditionalPeriods);
            foreach (var alternative in tacticalTreatments)
            {
                // Set when fertilization was applied in an earlier pass for this alternative. The
                // FertilizationLess pass then reruns those wiggle years without fertilization.
                bool alreadyTriedChecker = false;
                ISet<double> visitedFertilizationYears = new HashSet<double>();
                // Passes run in enum order: Default, ForcedProgram, EmptyProgram,
                // FertilizationLess. ForcedProgram therefore sees whether Default produced
                // anything.
                foreach (ProgramLoopTypes type in Enum.GetValues(typeof(ProgramLoopTypes)))
                {
                    bestTacticalProgram = alternative.Treatments;
                    TreatmentInfo bestTreatment = null;
                    double wiggleMinYear = 0;
                    double wiggleMaxYear = 0;
                    double firstTreatmentYear = 0;
                    bool enforceThinning = false;
                    // FertilizationLess runs only when the TPG table asks for a no-fertilization
                    // program and fertilization was applied earlier.
                    if (type == ProgramLoopTypes.FertilizationLess && !(tpgConfiguration.GenerateNoFertilizationProgram && alreadyTriedChecker))
                    {
                        continue;
                    }
                    if (type == ProgramLoopTypes.ForcedProgram)
                    {
                        // Forced only when requested and no earlier pass produced a program.
                        if (!forceSingleProgram || treatmentPrograms.Count > 0)
                        {
                            continue;
                        }
                        // A range of 0.0001 years runs the wiggle loop once, at the first
                        // treatment's year or 0. bestTreatment stays null, so no year is shifted.
                        wiggleMinYear = bestTacticalProgram.Count == 0 ? 0 : bestTacticalProgram[0].Year;
                        wiggleMaxYear = wiggleMinYear + 0.0001;
                        firstTreatmentYear = wiggleMinYear;
                    }
                    else if (type == ProgramLoopTypes.EmptyProgram)
                    {
                        if (!generateEmptyPrograms)
                        {
                            continue;
                        }
                        // May be null when no alternative without tactical treatment is stored.
                        bestTacticalProgram = getBestTreatmentsWithNoTreatmentsInTacticalPeriod(treatmentUnit);
                    }
                    else if (bestTacticalProgram.Count > 0 && bestTacticalProgram[0].Year < tacticalYears + _extendedYearsToSearch)
                    {
                        bestTacticalProgram = new List<TreatmentInfo>(from t in alternative.Treatments select t.Clone());
                        bestTreatment = bestTacticalProgram[0];
                        if (bestTreatment.Treatment == TreatmentType.Thinning && bestTreatment.EnforcedThinning)
                        {
                            enforceThinning = true;
                        }
                        firstTreatmentYear = bestTreatment.Year;
                        if (enforceThinning)
                        {
                            // An enforced first thinning keeps its year. A range of 0.1 years lets
                            // the loop run exactly once.
                            wiggleMinYear = bestTreatment.Year;
                            wiggleMaxYear = bestTreatment.Year + 0.1; //required by a check below...
                        }
                        else
                        {
                            getWiggleRange(bestTreatment, out wiggleMinYear, out wiggleMaxYear);
                        }
                        // Capped to the tactical end. With a first treatment at year 2, a 3.5
                        // tactical end and mid-period 1-year periods, the shifted years are 0.5,
                        // 1.5 and 2.5.
                        wiggleMaxYear = Math.Min(wiggleMaxYear, tacticalYears);
                    }
                    foreach (var ccGen2 in gen2ControlCategories)
                    {
                        if (type == ProgramLoopTypes.EmptyProgram)
                        {
                            // Only when no stored alternative exists is an empty program generated
                            // by the strategic generator. Checkerboard units with a sibling are
                            // skipped, so one pair yields a single empty program.
                            if (bestTacticalProgram == null || bestTacticalProgram.Count == 0)
                            {
                                if (treatmentUnit.CheckerboardSibling == null) //generate only 1 empty program for chekerboards
                                {
                                    bestEmptyProgram = generateEmptyProgramWithTPG(treatmentUnit.Clone(), management, gen1ControlCategory, ccGen2, domainSetting, _nbTacticalPeriods, _nbAdditionalPeriods, planningHorizonYear);
                                    if (bestEmptyProgram == null)
                                    {
                                        continue;
                                    }
                                    // The empty program inherits the alternative's proportion, and
                                    // this category goes on to the next.
                                    bestEmptyProgram.Proportion = alternative.Proportion;
                                    addProgram(treatmentPrograms, bestEmptyProgram, planningHorizonYear);
                                    continue;
                                }
                            }
                        }
                        // Year of the first final felling accepted for this category. Later
                        // shifted years more than CcDelayMax after it are aborted.
                        double? checkerCCTime = null;
                        // Steps by one tactical period. An empty range, such as 0 to 0, runs no
                        // variant.
                        for (double wiggleYear = wiggleMinYear; wiggleYear < wiggleMaxYear; wiggleYear += _periodLengthTactical)
                        {
                            // Reruns only the years at which fertilization was applied.
                            if (type == ProgramLoopTypes.FertilizationLess && !visitedFertilizationYears.Contains(wiggleYear))
                            {
                                continue;
                            }
                            double currentTreatmentYear = wiggleYear;
                            bool applyToSibling = false;
                            bool applyFertilization = false;
                            double minFinalFellingAge = -1;
                            var gen1cc = gen1ControlCategory;
                            if (bestTreatment != null)
                            {
                                // Moving the first treatment's year moves the first proposal
                                // created below.
                                bestTreatment.Year = currentTreatmentYear;
                            }
                            // Each variant starts from a fresh engine and a clone of the unit, so
                            // variants do not share growth state.
                            treatmentEngine = newEngine(gen1ControlCategory, domainSetting);
                            var collect = treatmentUnit.Clone();

                            double firstThinArea = -1;
                            bool abortDueToThinning = false;
                            // Proposals are rebuilt per variant from bestTacticalProgram.
                            TreatmentProposalCollection proposals = TreatmentProposalManager.CreateProposals(bestTacticalProgram);
                            var proposalList = proposals.RawList;
                            ITreatmentProposal checkerboardDeferralProposal = null;
                            double firstProposalOffsetApplied = 0;
                            var tpgConfigurationLocal = (TpgControlTable)gen1cc.GetControlTable(typeof(TpgControlTable), true);
                            var planviscc = (PlanVisTreatmentControlTable)gen1cc.GetControlTable(typeof(PlanVisTreatmentControlTable), true);
                            bool retryingCurrentTreatment = false;
                            // proposalsIdx is stepped back once on a failed application, so a
                            // proposal is retried one time at a later year.
                            for (int proposalsIdx = 0; proposalsIdx < proposalList.Count; proposalsIdx++)
                            {
                                // After a final felling, the remaining proposals use the
                                // second-generation category with its own engine and tables.
                                if (ccGen2 != null && applyToSibling)
                                {
                                    applyToSibling = false;
                                    gen1cc = ccGen2;
                                    treatmentEngine = newEngine(ccGen2, domainSetting);
                                    tpgConfigurationLocal = (TpgControlTable)gen1cc.GetControlTable(typeof(TpgControlTable), true);
                                    planviscc = (PlanVisTreatmentControlTable)gen1cc.GetControlTable(typeof(PlanVisTreatmentControlTable), true);
                                }
                                bool firstProposal = proposalsIdx == 0 && bestTreatment != null;
                                ITreatmentProposal proposal = proposalList[proposalsIdx];

                                // Later proposals inside the tactical window follow the first
                                // one's shift. With a first treatment moved from 2 to 0.5, a later
                                // proposal moves by -1.5.
                                if (proposalsIdx > 0)
                                {
                                    if (proposal.TreatmentYear - firstTreatmentYear < tacticalYears)
                                    {
                                        firstProposalOffsetApplied = (currentTreatmentYear - firstTreatmentYear);
                                    }

                                    // A final felling after a first thinning must wait CcWait
                                    // years. If it comes too early, it is pushed to the first
                                    // period whose treatment year meets the wait. First throws if
                                    // no period does.
                                    if (bestTreatment != null && bestTreatment.Treatment == TreatmentType.Thinning && proposal.TreatmentType == TreatmentType.FinalFelling &&
                                        proposal.TreatmentYear - currentTreatmentYear < tpgConfigurationLocal.CcWait)
                                    {
                                        //nb. PeriodHandler must be complete and correct at this point.
                                        var checkerRange = PeriodHandler.GetPeriods().First(pr => pr.TreatmentYear - currentTreatmentYear >= tpgConfigurationLocal.CcWait);
                                        firstProposalOffsetApplied = Math.Max(firstProposalOffsetApplied, (checkerRange.TreatmentYear - proposal.TreatmentYear));
                                    }
                                    else if (bestTreatment != null && bestTreatment.Treatment == TreatmentType.Thinning && proposal.TreatmentType == TreatmentType.Thinning && 
                                        proposal.TreatmentYear - currentTreatmentYear < tpgConfigurationLocal.MinIntervalThinnings)
                                    {
                                        var thinRange = PeriodHandler.GetPeriods().First(pr => pr.TreatmentYear - currentTreatmentYear >= tpgConfigurationLocal.MinIntervalThinnings);
                                        firstProposalOffsetApplied = Math.Max(firstProposalOffsetApplied, (thinRange.TreatmentYear - proposal.TreatmentYear));
                                    }
                                }
                                // A retried proposal already holds its shifted year, so the offset
                                // is not added again.
                                if (!retryingCurrentTreatment)
                                {
                                    proposal.TreatmentYear += firstProposalOffsetApplied;
                                }
                                // A program with a thinning or final felling that the TPG table
                                // excludes is dropped as a whole.
                                if (proposal.TreatmentType == TreatmentType.Thinning && !tpgConfigurationLocal.IncludeThinning)
                                {
                                    abortDueToThinning = true;
                                    break;
                                }
                                if (proposal.TreatmentType == TreatmentType.FinalFelling && !tpgConfigurationLocal.IncludeFinalFelling)
                                {
                                    abortDueToThinning = true;
                                    break;
                                }
                                if (proposal.TreatmentType != TreatmentType.Thinning && applyFertilization && highPriorityThinning(firstThinArea, tpgConfigurationLocal))
                                {
                                    abortDueToThinning = true;
                                    break;
                                }

                                double treatmentYear;
                                // Soil preparation, regeneration and selection proposals go to the
                                // treatment year of the period containing them. Other proposals
                                // are rounded to the nearest breakpoint.
                                if ((TreatmentType.SoilPreparation | TreatmentCollection.Regeneration | TreatmentType.Selection).HasFlag(proposal.TreatmentType))//regen is to be bounded to its year
                                {
                                    treatmentYear = periodBreakpointForYear(proposal.TreatmentYear, _nbTacticalPeriods);
                                }
                                else
                                {
                                    treatmentYear = roundToNearestBreakpoint(proposal.TreatmentYear, _nbTacticalPeriods);
                                    if (proposal.TreatmentType == TreatmentType.FinalFelling)
                                    {
                                        // The rounding shift of a final felling is added to the
                                        // offset, so later proposals move with it.
                                        firstProposalOffsetApplied = treatmentYear - proposal.TreatmentYear
                                            + firstProposalOffsetApplied;
                                    }
                                    proposal.TreatmentYear = treatmentYear;
                                    // The rounded first year replaces the shifted year. If
                                    // rounding passes the range end, the variant is dropped.
                                    if (firstProposal)
                                    {
                                        currentTreatmentYear = treatmentYear;
                                        if (currentTreatmentYear > wiggleMaxYear)
                                        {
                                            abortDueToThinning = true;
                                            break;
                                        }
                                    }
                                }
                                // Grows by breakpoint until the clone reaches the proposal year.
                                while (collect.Year < treatmentYear)
                                {
                                    grow(collect, treatmentEngine, _nbTacticalPeriods);
                                }

                                minFinalFellingAge = MinimumFinalFellingAge.GetBaseMinimumFinalFellingAge(collect, planviscc, collect.Before.DominantSpecies);
                                // A first final felling must be applicable after CcDelayMin years.
                                // Once one is accepted, shifted years later than CcDelayMax after
                                // it are rejected.
                                if (firstProposal && proposal.TreatmentType == TreatmentType.FinalFelling)
                                {
                                    if (!treatmentEngine.IsFinalFellingApplicable(collect, tpgConfigurationLocal.CcDelayMin, true) || checkerCCTime.HasValue && currentTreatmentYear > checkerCCTime.Value + tpgConfigurationLocal.CcDelayMax)
                                    {
                                        abortDueToThinning = true;
                                        break;
                                    }
                                    if (checkerCCTime == null)
                                    {
                                        checkerCCTime = currentTreatmentYear;
                                    }
                                }
                                // A thinning gets the enforced grade when enforcing is on and its
                                // criteria hold. Otherwise it gets the computed intensity.
                                if (proposal.TreatmentType == TreatmentType.Thinning)
                                {
                                    bool hasThinned =
                                        ThinningGuideBase.GetNumberOfThinnings(
                                            collect, planviscc.FirstThinningThresholds, collect.CurrentPeriod) > 0;
                                    var thinningGuide = treatmentEngine.GetThinningGuide(collect);

                                    double thinningIntensity;
                                    if (planviscc.EnforceFirstThinning && !hasThinned && enforcedThinningCriteriaSatisfied(collect, thinningGuide, planviscc.MinPropOfThinningGuideCriteria))
                                    {
                                        thinningIntensity = planviscc.EnforceFirstThinningGrade;
                                    }
                                    else
                                    {
                                        thinningIntensity = getThinningIntensity(collect, treatmentEngine, tpgConfigurationLocal, firstThinArea, minFinalFellingAge);
                                    }

                                    // A non-positive intensity drops a later thinning but aborts
                                    // the variant when it is the first proposal.
                                    if (thinningIntensity > double.Epsilon)
                                    {
                                        proposal.ThinningIntensity = thinningIntensity;
                                    }
                                    else
                                    {
                                        if (!firstProposal)
                                        {
                                            continue;
                                        }
                                        abortDueToThinning = true;
                                        break; //we don't want to try further given a treatment program
                                    }
                                }
                                // Soil preparation and burning are not applied here. They are kept and
                                // handed to the next applied proposal.
                                if (proposal.TreatmentType == TreatmentType.SoilPreparation || proposal.TreatmentType == TreatmentType.Burning)
                                {
                                    checkerboardDeferralProposal = proposal;
                                }
                                else
                                {
                                    // Forest fuel extraction for each felling type comes from the
                                    // TPG table. Stump extraction also needs a positive stump
                                    // utilization.
                                    var treatmentManager = new TreatmentProposalManager(false, true, periodLengths,
                                        tpgConfigurationLocal.ForestFuelExtractionThinning, tpgConfigurationLocal.ForestFuelExtractionSelectionFelling, tpgConfigurationLocal.ForestFuelExtractionFinalFelling,
                                        tpgConfigurationLocal.ForestFuelExtractionFinalFelling && planviscc.Utilization.Stump > 0);
                                    // On failure the proposal moves one tactical period, or 5
                                    // years when that would pass the tactical end, and is retried
                                    // once. A second failure continues with the next proposal.
                                    if (!treatmentManager.ApplyProposalToCurrentState(collect, proposal, proposals, gen1ControlCategory, domainSetting, ref checkerboardDeferralProposal))
                                    {
                                        if (!retryingCurrentTreatment)
                                        {
                                            if (proposal.TreatmentYear + _periodLengthTactical < tacticalYears)
                                            {
                                                proposal.TreatmentYear += _periodLengthTactical;
                                            }
                                            else
                                            {
                                                proposal.TreatmentYear += _extendedYearsToSearch;
                                            }
                                            proposalsIdx -= 1;
                                            retryingCurrentTreatment = true;
                                            continue;
                                        }
                                    }
                                }

                                if (proposal.TreatmentType == TreatmentType.FinalFelling)
                                {
                                    // After the final fellings loop is over we need to check if the treatment unit has been applied to the sibling yet
                                    // therefore we set applyToSibling to true here..
                                    applyToSibling = true;

                                    // create fertilization and seedling options
                                    var tpgApp = new TreatmentProgramGenerator(_periodMiddle, false, _targetPeriods, 20, null, _analysisArea.ForestDb, gen1ControlCategory);
                                    tpgApp.ChangeDomainSettingsTo(domainSetting);
                                    tpgApp.ChangeTreatmentControlTo(gen1ControlCategory);
                                    // Fertilization is skipped in the FertilizationLess pass. An
                                    // applied fertilization, signalled by a period before the
                                    // current one, records this shifted year for that pass.
                                    if (type != ProgramLoopTypes.FertilizationLess && new FertilizationPlanner(tpgApp, tpgConfigurationLocal, planviscc, treatmentEngine)
                                        .ApplyFertilization(collect, collect.CurrentPeriod, startPeriod) < collect.CurrentPeriod)
                                    {
                                        alreadyTriedChecker = true;
                                        visitedFertilizationYears.Add(wiggleYear);
                                    }
                                }

                                // Cleared only after a proposal goes through the full step, so a
                                // retry counts once.
                                retryingCurrentTreatment = false;
                            }

                            if (!abortDueToThinning)
                            {
                                (TreatmentProgram program, TreatmentProgram siblingProgram)? treatmentProgram = null;
                                if (fullProgramInfo)
                                {
                                    // With full program information, the unit grows to two periods
                                    // before the target and the program is made from its state.
                                    while (collect.CurrentPeriod < _targetPeriods - 2) // Have to stop on _targetPeriods - 2 here since otherwise the fertilization code will be run one period too many...
                                    {
                                        grow(collect, treatmentEngine, _nbTacticalPeriods);
                                    }

                                    treatmentProgram = createProgram(collect, gen1ControlCategory, domainSetting);
                                }
                                else
                                {
                                    // Otherwise the unit grows only to the tactical end, and a
                                    // generator extends it over the remaining periods.
                                    int stopPeriod = _nbTacticalPeriods + (_periodMiddle ? 1 : 0);

                                    while (collect.CurrentPeriod < stopPeriod)
                                    {
                                        grow(collect, treatmentEngine, _nbTacticalPeriods);
                                    }

                                    treatmentProgram = createProgram(collect, gen1ControlCategory, domainSetting);
                                    //the final fellings or others may not have been enacted, do so..
                                    if (collect.Treatments[collect.CurrentPeriod].Length != 0 && collect.CurrentPeriod < _targetPeriods - 2)
                                    {
                                        grow(collect, treatmentEngine, _nbTacticalPeriods);
                                    }
                                    if (collect.CurrentPeriod < _targetPeriods - 1)
                                    {
                                        // The extension uses the generator for the management type
                                        // and requests a single program, which then replaces the
                                        // program created above.
                                        if (management == TreatmentManagement.EvenAged || management == TreatmentManagement.Checkerboard)
                                        {
                                            var minFinalFellingAge2 = MinimumFinalFellingAge.GetAdjustedMinimumFinalFellingAge(collect, planviscc);
                                            var cloneResult = TreatmentProgramGenerator.GenerateEvenAgedTreatmentPrograms(
                                                false,
                                                _targetPeriods,
                                                _periodMiddle,
                                                _resultTypes,
                                                gen1cc,
                                                domainSetting,
                                                collect,
                                                minFinalFellingAge2,
                                                1,
                                                null,
                                                null,
                                                null,
                                                null,
                                                ccGen2);
                                            if (cloneResult.Count > 0)
                                            {
                                                treatmentProgram = (cloneResult[0], null);
                                            }
                                        }
                                        else if (management == TreatmentManagement.Continuous)
                                        {
                                            const int numberOfContinuousPrograms = 1;
                                            var cloneResult = TreatmentProgramGenerator.GenerateContinuousPrograms(
                                                                                    _targetPeriods,
                                                                                    _resultTypes,
                                                                                    gen1cc,
                                                                                    domainSetting,
                                                                                    collect,
                                                                                    numberOfContinuousPrograms,
                                                                                    _analysisArea.ForestDb, null, null);
                                            if (cloneResult.Count > 0)
                                            {
                                                treatmentProgram = (cloneResult[0], null);
                                            }
                                        }
                                        else //unmanaged:
                                        {
                                            var cloneResult =
                                                TreatmentProgramGenerator.GenerateUnmanagedProgram(
                                                _targetPeriods,
                                                _resultTypes,
                                                gen1cc,
                                                domainSetting,
                                                collect, _analysisArea.ForestDb, null);
                                            if (cloneResult.Count > 0)
                                            {
                                                treatmentProgram = (cloneResult[0], null);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        treatmentProgram = createProgram(collect, gen1ControlCategory, domainSetting);
                                    }
                                }
                                // Programs get the alternative's proportion. A checkerboard
                                // sibling program is added only when its main program was not a
                                // duplicate.
                                if (treatmentProgram.HasValue)
                                {
                                    treatmentProgram.Value.program.Proportion = alternative.Proportion;

                                    if (addProgram(treatmentPrograms, treatmentProgram.Value.program, planningHorizonYear) && treatmentProgram.Value.siblingProgram != null)
                                    {
                                        treatmentProgram.Value.siblingProgram.Proportion = alternative.Proportion;
                                        treatmentPrograms.Add(treatmentProgram.Value.siblingProgram);
                                    }
                                }

                                // One work step per finished variant. A Cancel returns the
                                // programs made so far.
                                var e = new CancelEventArgs();
                                OnWorked(e);
                                if (e.Cancel)
                                {
                                    return treatmentPrograms;
                                }
                            }
                        }
                    }
                }
            }
            // If any program thins before the horizon year, programs without such a thinning are
            // removed, except the empty program. If none thins, all are kept.
            if (tpgConfiguration.AlwaysThinning)
            {
                Predicate<TreatmentProgram> hasThinning = p => p.Treatments.Any(t => t.Treatment == TreatmentType.Thinning && t.Year < planningHorizonYear);
                if (treatmentPrograms.Any(p => hasThinning(p)))
                {
                    for (int i = treatmentPrograms.Count - 1; i >= 0; i--)
                    {
                        if (treatmentPrograms[i] != bestEmptyProgram && !hasThinning(treatmentPrograms[i]))
                        {
                            treatmentPrograms.RemoveAt(i);
                        }
                    }
                }
            }
            return treatmentPrograms;
        }

        /// <summary>
        /// Compares basal area or stem count, excluding overstorey, with a share of the guide's
        /// minimum before thinning. With 0.8 and a minimum of 20, the value must be at least 16.
        /// </summary>
        private bool enforcedThinningCriteriaSatisfied(TreatmentUnit tUnit, IThinningGuide thinGuide, double proportionOfThinningCriteria)
        {
            return (thinGuide.EnforcedThinningCriteria == EnforcedThinningCriteria.BasalArea ?
                tUnit.Before.BasalAreaExclOverstorey : tUnit.Before.NoOfStemsExclOverstorey) >= proportionOfThinningCriteria * thinGuide.MinValueBeforeThinning;
        }

        /// <summary>
        /// Returns the upper bound of the hor-th PeriodHandler period, counting from 1. With 3
        /// tactical periods, 10 additional and mid-period it is the 14th. Returns 0 when there are
        /// fewer periods.
        /// </summary>
        private double getPlanningHorizonYear(int tacticalPeriods, int additionalPeriods)
        {
            int hor = tacticalPeriods + additionalPeriods + (_periodMiddle ? 1 : 0);
            int i = 0;
            foreach (var pr in PeriodHandler.GetPeriods())
            {
                i++;
                if (i == hor)
                {
                    return pr.Max;
                }
            }
            return 0;
        }

        /// <summary>
        /// Grows a unit through the tactical periods without treatment and lets the strategic
        /// generator continue from there. Returns the first program, or, with AlwaysThinning, the
        /// first one thinning before horizonYear. Returns null when none is generated.
        /// </summary>
        private TreatmentProgram generateEmptyProgramWithTPG(TreatmentUnit tUnit, TreatmentManagement management,
                IControlCategory gen1cc, IControlCategory gen2cc, IControlCategory domainSettings, int noTactical, int no5year, double horizonYear)
        {
            TpgControlTable tpg = (TpgControlTable)gen1cc.GetControlTable(typeof(TpgControlTable), true);
            PlanVisTreatmentControlTable planvis = (PlanVisTreatmentControlTable)gen1cc.GetControlTable(typeof(PlanVisTreatmentControlTable), true);
            double minFinalFellingAge = MinimumFinalFellingAge.GetAdjustedMinimumFinalFellingAge(tUnit, planvis, tUnit.Before.DominantSpecies);
            TreatmentUnitEngine treatmentEngine = newEngine(gen1cc, domainSettings);
            growTreatmentUnitWithoutTacticalTreatment(tUnit, noTactical, treatmentEngine);

            IList<TreatmentProgram> programs;
            // Periods for the generator: the 5-year periods, the tactical ones and one for
            // mid-period.
            int noPeriods = no5year + noTactical + (_periodMiddle ? 1 : 0);
            if (management == TreatmentManagement.EvenAged || management == TreatmentManagement.Checkerboard)
            {
                programs = TreatmentProgramGenerator.GenerateEvenAgedTreatmentPrograms(
                    true,
                    noPeriods,
                    _sourcePeriodMiddle,
                    _resultTypes,
                    gen1cc,
                    domainSettings,
                    tUnit,
                    minFinalFellingAge,
                    8,
                    null,
                    _analysisArea.ForestDb,
                    null,
                    null,
                    gen2cc);
                if (tpg.AlwaysThinning)
                {
                    return programs.Count == 0 ? null : programs.FirstOrDefault(p => p.Treatments.Any(t => t.Treatment == TreatmentType.Thinning && t.Year < horizonYear)) ?? programs[0];
                }
            }
            else if (management == TreatmentManagement.Continuous)
            {
                // Continuous management asks for 3 programs; only the first is returned.
                const int numberOfContinuousPrograms = 3;
                programs = TreatmentProgramGenerator.GenerateContinuousPrograms(
                                                        noPeriods,
                                                        _resultTypes,
                                                        gen1cc,
                                                        domainSettings,
                                                        tUnit,
                                                        numberOfContinuousPrograms,
                                                        _analysisArea.ForestDb, null, null);
            }
            else //unmanaged:
            {
                programs =
                    TreatmentProgramGenerator.GenerateUnmanagedProgram(
                    noPeriods,
                    _resultTypes,
                    gen1cc,
                    domainSettings,
                    tUnit,
                    _analysisArea.ForestDb, null);
            }
            return programs.Count > 0 ? programs[0] : null;
        }

        /// <summary>
        /// Adds newProgram unless an existing program has an NPV within 5, the same treatment
        /// count, and equal treatments at each index where the existing treatment falls before the
        /// horizon year. Later treatments may differ. Returns whether it was added.
        /// </summary>
        private bool addProgram(IList<TreatmentProgram> programList, TreatmentProgram newProgram, double yearsToHorizon)
        {
            foreach (var program in programList)
            {
                if (Math.Abs(newProgram.NetPresentValue - program.NetPresentValue) <= 5) //some degree of accuracy.. some maybe even half of this!
                {
                    var treatmentCount = program.Treatments.Count;
                    if (treatmentCount == newProgram.Treatments.Count)
                    {
                        bool hasAll = true;
                        for (int i = 0; i < treatmentCount; i++)
                        {
                            if (program.Treatments[i].Year < yearsToHorizon && !program.Treatments[i].Equals(newProgram.Treatments[i]))
                            {
                                hasAll = false;
                                break;
                            }
                        }
                        if (hasAll)
                        {
                            return false;
                        }
                    }
                }
            }
            programList.Add(newProgram);
            return true;
        }

        /// <summary>
        /// Null when no alternative without tactical treatment was given for the unit's original
        /// guid.
        /// </summary>
        private IList<TreatmentInfo> getBestTreatmentsWithNoTreatmentsInTacticalPeriod(TreatmentUnit tUnit)
        {
            TreatmentUnitAlternative alternative;
            if (!_alternativeWithoutTreatments.TryGetValue(tUnit.OriginalTreatmentUnitGuid, out alternative))
            {
                return null;
            }
            return alternative.Treatments;
        }

        /// <summary>
        /// Makes a program from the unit's state. For a black checkerboard unit, it rebuilds the
        /// sibling's program and either returns a separate sibling program or merges the pair into
        /// one checkerboard program. The second value is null except for separate siblings.
        /// </summary>
        private (TreatmentProgram, TreatmentProgram) createProgram(TreatmentUnit tUnit, IControlCategory cc, IControlCategory domaincc)
        {
            var tpgCc = cc.GetControlTable<TpgControlTable>();

            var program = new TreatmentProgram(tUnit, _resultTypes, TreatmentManagement.EvenAged);
            TreatmentProgram siblingProgram=null;
            if (tUnit.CheckerboardColor == CheckerboardColor.Black)
            {
                TreatmentProgramGenerator appGenerator = new TreatmentProgramGenerator(_periodMiddle, false, _targetPeriods, 20, null, _analysisArea.ForestDb);
                appGenerator.ChangeTreatmentControlTo(cc);
                appGenerator.ChangeDomainSettingsTo(domaincc);

                // The period layout is rewritten before the checkerboard program is rebuilt.
                updatePeriodHandler();
                appGenerator.RecreateCheckerboardTreatmentProgram(tUnit.CheckerboardSibling, program);
                TreatmentUnit[] treatmentUnits;
                treatmentUnits = new TreatmentUnit[] { tUnit, tUnit.CheckerboardSibling };

                if (tpgCc.CheckerboardKeepAsSeparate)
                {
                    siblingProgram = new TreatmentProgram(tUnit.CheckerboardSibling, _resultTypes, TreatmentManagement.EvenAged);
                    // A separate sibling shares the main program's best flag.
                    if (program.BestProgram)
                    {
                        siblingProgram.BestProgram = true;
                    }
                }
                else
                {
                    program = new TreatmentProgram(CheckerboardAllocator.MergeTreatmentUnits(treatmentUnits), _resultTypes, TreatmentManagement.Checkerboard);
                }
            }
            return (program, siblingProgram);
        }

        /********************************************************************************

           Move treatment unit forward to the next decisionpoint. 

        ********************************************************************************/
        private void growTreatmentUnitWithoutTacticalTreatment(TreatmentUnit tUnit, int tacticalPeriods, TreatmentUnitEngine treatmentEngine)
        {
            // Grows to each tactical period's treatment year and to the first non-tactical one,
            // then stops. A 5-year step uses the single-period overload.
            bool firstLoop = true;
            foreach (var pRange in PeriodHandler.GetPeriods())
            {
                if (!pRange.Tactical && !firstLoop)
                {
                    break;
                }
                var yearsToGrow = pRange.TreatmentYear - tUnit.Year;
                if (yearsToGrow > 0)
                {
                    if (yearsToGrow == 5)
                    {
                        treatmentEngine.Grow(tUnit, true);
                    }
                    else
                    {
                        treatmentEngine.Grow(tUnit, yearsToGrow, false, true);
                    }
                }
                if (!pRange.Tactical)
                {
                    firstLoop = false;
                }
            }
        }

        /// <summary>
        /// Returns the treatment year of the period whose [Min, Max) range holds the year, or 0
        /// when none does.
        /// </summary>
        private double periodBreakpointForYear(double year, int tacticalPeriods)
        {
            foreach (var pRange in PeriodHandler.GetPeriods())
            {
                if (pRange.Min <= year && year < pRange.Max) //min may be 0 for the very first period..
                {
                    return pRange.TreatmentYear;
                }
            }
            return 0;
        }
        /// <summary>
        /// Returns the nearer of the treatment years around the year; an exact tie goes to the
        /// later one. With breakpoints 2.5 and 5, year 3.6 gives 2.5. Years at or past the last
        /// breakpoint give 0.
        /// </summary>
        private double roundToNearestBreakpoint(double year, int tacticalPeriods)
        {
            double lastPeriod = 0;
            foreach (var pRange in PeriodHandler.GetPeriods())
            {
                if (year < pRange.TreatmentYear)
                {
                    return Math.Abs(year - lastPeriod) < Math.Abs(year - pRange.TreatmentYear) ? lastPeriod : pRange.TreatmentYear;
                }
                lastPeriod = pRange.TreatmentYear;
            }
            return 0;
        }

        /// <summary>
        /// Locked: the 5-year period holding the treatment, so year 7 gives 5 to 10. A start at 0
        /// moves to the first decision point, 0.5 with mid-period. Unlocked: the whole tactical
        /// span from the first decision point. The caller caps the end at the tactical end.
        /// </summary>
        private void getWiggleRange(TreatmentInfo treatment, out double minYear, out double maxYear)
        {
            int pStart = (int)(treatment.Year / 5.0);
            if (_lockToStrategic5YearPeriod)
            {
                minYear = pStart * 5;
                if (minYear < double.Epsilon)
                {
                    minYear = _periodMiddle ? _periodLengthTactical * 0.5 : 0;
                }
                maxYear = minYear + 5;
            }
            else
            {
                minYear = (_periodMiddle ? _periodLengthTactical * 0.5 : 0);
                maxYear = minYear + _nbTacticalPeriods * _periodLengthTactical;
            }
        }

        /// <summary>
        /// Grows the unit to the next breakpoint. A step of exactly 5 years uses the single-period
        /// overload.
        /// </summary>
        private void grow(TreatmentUnit tUnit, TreatmentUnitEngine engine, int tacticalPeriods)
        {
            var yearsToGrow = getYearsToGrow(tUnit.Year, tacticalPeriods);
            if (yearsToGrow == 5)
            {
                engine.Grow(tUnit, true);
            }
            else
            {
                engine.Grow(tUnit, yearsToGrow, false, true);
            }
        }

        /// <summary>
        /// Get the number of years required to next 5-year periods
        /// </summary>
        /// <param name="currentYear">the current year</param>
        /// <param name="tacticalPeriods">number of tactical periods</param>
        /// <returns>number of years to grow</returns>
        private double getYearsToGrow(double currentYear, int tacticalPeriods)
        {
            // Returns the gap to the first breakpoint after the current year, or 0 when none lies
            // after it.
            foreach (var pRange in PeriodHandler.GetPeriods())
            {
                if (pRange.TreatmentYear > currentYear)
                {
                    return pRange.TreatmentYear - currentYear;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns -1 when the mean height excluding overstorey is below 7, when the guide does not
        /// allow thinning, or when the mean age exceeds the limit. Otherwise it returns the guide's
        /// intensity.
        /// </summary>
        private double getThinningIntensity(TreatmentUnit treatmentUnit, TreatmentUnitEngine treatmentUnitEngine, 
            TpgControlTable tpgControlTable, double ageFirstThinning, double minFinalFellingAge)
        {
            if (treatmentUnit.Before.MeanHeightExclOverstorey < 7)
            {
                return -1;
            }
            IThinningGuide thinningGuide = treatmentUnitEngine.GetThinningGuide(treatmentUnit);
            if (thinningGuide.IsThinningApplicable(minFinalFellingAge, null) != ThinningGuideStatus.OK)
            {
                return -1;
            }
            double avgAge = treatmentUnit.Before.MeanAgeTotalExclOverstorey;
            // With a known first thinning age, the limit is that age plus 5 times
            // ThinningVariation plus 2. Otherwise it is 1000 years above the current age.
            double maxAge = ageFirstThinning > 0 ? ageFirstThinning + 5 * tpgControlTable.ThinningVariation + 2 : avgAge + 1000;
            if (avgAge > maxAge)
            {
                return -1;
            }
            return thinningGuide.ThinningIntensity;
        }


        private bool highPriorityThinning(double thinningIntensity, TpgControlTable tpgControlTable)
        {
            // The 0.001 tolerance lets a value a hair below the criterion still count.
            return thinningIntensity >= tpgControlTable.HighPriorityThinningCriteria - 0.001;
        }


        /// <summary>
        /// Mid-period start adds a half period first. A 5-year tactical length adds nothing more;
        /// otherwise one entry per tactical period is added. With 1-year periods, 3 of them and
        /// mid-period, this gives [0.5, 1, 1, 1].
        /// </summary>
        private List<double> assignPeriodLengths(int noOfTacticalPeriods, int startPeriod)
        {
            List<double> periodLengths = new List<double>();
            if (startPeriod == 1)
            {
                periodLengths.Add(0.5 * _periodLengthTactical);
            }
            if (_periodLengthTactical == 5)
            {
                return periodLengths;
            }
            for (int i = 0; i < noOfTacticalPeriods; i++)
            {
                periodLengths.Add(_periodLengthTactical);
            }
            return periodLengths;
        }

        /// <summary>
        /// Flags the program with the highest NPV from the summary of its first result as best, or
        /// the first program when none has an NPV. Every program is then saved, truncated to the
        /// planning horizon. The list must not be empty.
        /// </summary>
        private void findBestProgramAndSave(IList<TreatmentProgram> evenAgedPrograms)
        {
            var bestNPV = Double.MinValue;
            TreatmentProgram firstProgram = null;

            foreach (var prog in evenAgedPrograms)
            {
                var avgData = prog.Results[0].Treatment<AlternativeSummaryData>().ToArray();
                var avgNPV = avgData[0].NetPresentValue;
                if (avgNPV != null && avgNPV.Value > bestNPV)
                {
                    avgNPV = avgData[0].NetPresentValue;
                    bestNPV = avgNPV.GetValueOrDefault();
                    firstProgram = prog;
                }
            }
            if (firstProgram != null)
            {
                firstProgram.BestProgram = true;
            }
            else
            {
                evenAgedPrograms[0].BestProgram = true;
            }

            var horizon = _nbTacticalPeriods + _nbAdditionalPeriods + (_periodMiddle ? 1 : 0);

            foreach (var program in evenAgedPrograms)
            {
                _simulation.SaveTreatmentProgram(program.Truncated(horizon));
            }
        }

        private bool setAsideForNatureConservation(ForestDomain domain, List<TreatmentUnit> treatmentUnits, Func<bool> cancelFunc = null)
        {
            // Skipped when areas are given, so only whole-project runs set stands aside.
            if (_treatmentUnitAreas != null)
            {
                return false;
            }
            var natureConservationAllocator = new NatureConservationAllocator((NatureConservationControlTable)domain.DomainSettingsCategory.GetControlTable(typeof(NatureConservationControlTable), true),
                    (TreatmentModelControlTable)null);
            List<TreatmentUnit> burittoUnits;
            bool cancel = natureConservationAllocator.SetAside(treatmentUnits, out burittoUnits, cancelFunc);
            // Sorted after set-aside.
            treatmentUnits.Sort();
            return cancel;
        }

        /// <summary>
        /// Evaluates which forestdomain applies the stands loaded. This method only evaluates the first 
        /// planningperiod information
        /// </summary>
        /// <returns>A dictionary with forestdomains as keys and a list of tUnitinfo as the value for each key</returns>
        private IDictionary<ForestDomain, IList<TreatmentUnitInfo>> assignTreatmentUnitsToForestDomains()
        {
            try
            {
                // Template events are forwarded while classifying and removed in finally, even on
                // failure. The cancel flag is reset first.
                _activeTemplate.StatusChanged += _activeTemplate_StatusChanged;
                _activeTemplate.WorkChanged += _activeTemplate_WorkChanged;
                _activeTemplate.ProgressChanged += _activeTemplate_ProgressChanged;
                _domainClassificationCancelled = false;
                return _activeTemplate.EvaluateForestDomains(_project, true, true, null);
            }
            finally
            {
                _activeTemplate.StatusChanged -= _activeTemplate_StatusChanged;
                _activeTemplate.WorkChanged -= _activeTemplate_WorkChanged;
                _activeTemplate.ProgressChanged -= _activeTemplate_ProgressChanged;
            }
        }

        private IDictionary<ForestDomain, IList<TreatmentUnit>> assignTreatmentUnitsToForestDomains(List<TreatmentUnit> allTreatmentUnits)
        {
            try
            {
                _activeTemplate.StatusChanged += _activeTemplate_StatusChanged;
                _activeTemplate.WorkChanged += _activeTemplate_WorkChanged;
                _activeTemplate.ProgressChanged += _activeTemplate_ProgressChanged;
                _domainClassificationCancelled = false;

                // Lets the template ask for cancellation after its steps through WorkChanged.
                Func<bool> cancelFunc = () =>
                {
                    var e = new CancelEventArgs();
                    OnWorked(e);
                    return e.Cancel;
                };
                return _activeTemplate.EvaluateForestDomains(_project, allTreatmentUnits, false, cancelFunc);
            }
            finally
            {
                _activeTemplate.StatusChanged -= _activeTemplate_StatusChanged;
                _activeTemplate.WorkChanged -= _activeTemplate_WorkChanged;
                _activeTemplate.ProgressChanged -= _activeTemplate_ProgressChanged;
            }
        }


        private double getTacticalYear(int tacticalPeriod)
        {
            // End year of the given tactical period. With 3 one-year periods and mid-period, this
            // is 3 + 0.5 = 3.5.
            return (tacticalPeriod * _periodLengthTactical) + (_periodMiddle ? _periodLengthTactical * 0.5 : 0);
        }

        private void OnStepped(CancelEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, e);
            }
        }

        private void OnWorked(CancelEventArgs e)
        {
            if (WorkChanged != null)
            {
                WorkChanged(this, e);
            }
        }

        private bool CancelFunc()
        {
            var e = new CancelEventArgs();
            OnWorked(e);
            return e.Cancel;
        }

        /// <summary>
        /// Template progress counts as work. Its Cancel result is kept in
        /// _domainClassificationCancelled.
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
        /// A template status change counts as a big step. Its Cancel result is kept for
        /// GenerateTreatmentPrograms.
        /// </summary>
        private void _activeTemplate_StatusChanged(object sender, StatusEventArgs e)
        {
            var se = new CancelEventArgs();
            OnStepped(se);
            _domainClassificationCancelled = se.Cancel;
        }

        void _simulation_ResultsSaved(object sender, CancelEventArgs e)
        {
            // Passes the simulation's own event arguments, so a ProgressChanged handler can cancel
            // the save.
            OnStepped(e);
        }
        private void OnStatusChanged(string status, int steps)
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, new StatusEventArgs(status, steps));
            }
        }

        private bool checkerboardRemainSeparate(IControlCategory hs)
        {
            return hs.GetControlTable<TpgControlTable>().CheckerboardKeepAsSeparate;
        }

        private TreatmentManagement getManagementSystem(IControlCategory fd)
        {
            return fd.GetControlTable<TpgControlTable>().ManagementSystem;
        }

        /// <summary>
        /// The order of the members is the order of the passes in generateTreatmentPrograms.
        /// </summary>
        private enum ProgramLoopTypes
        {
            Default, ForcedProgram, EmptyProgram, FertilizationLess
        }
        #endregion

        public void DoWork()
        {
            // The cancellation result is not returned to the caller.
            GenerateTreatmentPrograms();
        }
    }
}
