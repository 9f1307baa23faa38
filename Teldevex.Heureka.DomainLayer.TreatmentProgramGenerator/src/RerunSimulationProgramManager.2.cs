/*
 * Reruns an earlier simulation or optimization against the current forest database and saves the
 * regenerated treatment programs into a new simulation. DoWork reads the source run's unit guids,
 * loads those units, classifies them into forest domains with the active template and applies
 * nature-conservation set-asides. It then regenerates a program for each stored alternative of
 * each unit, in parallel or sequentially, and builds programs for the set-aside units.
 * `_recentPrograms` links each set-aside child to the program last generated for its parent, so
 * the regular step must finish for a domain before its set-aside step reads it. Progress and
 * cancellation flow through the three events, and nothing is saved after a cancel or an early
 * return.
 */
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.NatureConservation;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Checkerboard;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.Properties;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    /// <summary>
    /// Runs as a background operation: the constructor only captures its inputs and DoWork does all
    /// the work; callers follow it through StatusChanged (a title plus a step count),
    /// ProgressChanged (one per unit) and WorkChanged, and any handler can stop the run by setting
    /// Cancel.
    /// </summary>
    public class RerunSimulationProgramManager : ILongRunningOperation, IBackgroundOperation
    {
        private readonly Simulation _newSimulation;
        private readonly Simulation _sourceSimulation;
        private readonly SimulationTypesContainer _container;
        private readonly IProject _project;
        /// <summary>
        /// A null or empty list turns tree logging off; DoWork derives `_logTrees` from it.
        /// </summary>
        private readonly IList<int> _logPeriods;
        private readonly ISet<SpeciesGroupCode> _logSpecies;
        private readonly DBInfo _dbInfo;
        /// <summary>
        /// Set at the start of generation in DoWork, so NumberOfBigSteps reports a different total
        /// before and after that point.
        /// </summary>
        private bool _logTrees;
        /// <summary>
        /// Keys are the parent guids of set-aside units and start with null values;
        /// recreateTreatmentProgram only fills keys that are already present, and the set-aside
        /// step reads them back.
        /// </summary>
        private ConcurrentDictionary<Guid, FellingPrograms> _recentPrograms;
        private readonly ForestDomainTemplate _activeTemplate;
        /// <summary>
        /// Shared by the parallel workers: once it is set, ranges that have not started return at
        /// once, and the final save is skipped.
        /// </summary>
        private bool _cancelled;
        /// <summary>
        /// Written by the template event handlers while domains are evaluated; DoWork reads it
        /// after evaluation to abandon the run.
        /// </summary>
        private bool _domainClassificationCancelled;

        /// <summary>
        /// For an optimization source, the new simulation gets an optimization created up front;
        /// the target database always comes from the source simulation, and the template named
        /// "Active" is looked up here, so it must exist before DoWork runs.
        /// </summary>
        public RerunSimulationProgramManager(IProject project, SimulationTypesContainer selectedSimulation, Simulation newSimulation, IList<int> logPeriods, ISet<SpeciesGroupCode> logSpecies)
        {
            _newSimulation = newSimulation;
            _container = selectedSimulation;
            _sourceSimulation = selectedSimulation.Simulation;
            if (selectedSimulation.ProgramType == ResultType.Optimization)
                _newSimulation.CreateOptimization("Rerun optimization");
            _project = project;
            _logPeriods = logPeriods;
            _logSpecies = logSpecies;
            _dbInfo = selectedSimulation.Simulation.TargetDatabase;
            _activeTemplate = ProjectItemLoader<ForestDomainTemplate>.FindItem(_project, "Active", true);
        }

        /// <summary>
        /// Raised once per processed unit through OnStepped; a handler that sets Cancel stops
        /// generation.
        /// </summary>
        public event CancelEventHandler ProgressChanged;
        /// <summary>
        /// Raised through OnWorked, both for forwarded template work and for the cancel polling
        /// done during set-aside allocation.
        /// </summary>
        public event CancelEventHandler WorkChanged;

        /// <summary>
        /// Stays 1 until DoWork counts the domains that hold at least one unit.
        /// </summary>
        private int _noDomains = 1;

        /// <summary>
        /// Three fixed steps, plus two per domain (three when set-asides exist), plus one for the
        /// tree log; for example, 4 domains with set-asides and logging give 3 + 4·3 + 1 = 16,
        /// while 4 domains without either give 11.
        /// </summary>
        public int NumberOfBigSteps { get { return 3 + (_noDomains * (_hasSetAsides ? 3 : 2)) + (_logTrees ? 1 : 0); } }
        /// <summary>
        /// The four optional predicates are used only on the replay path of
        /// recreateTreatmentProgram, where each is evaluated against the first control category; a
        /// null predicate counts as false.
        /// </summary>
        public Func<IControlCategory, bool> ForestFuelThinning = null;
        public Func<IControlCategory, bool> ForestFuelSelection = null;
        public Func<IControlCategory, bool> ForestFuelFinalFelling = null;
        public Func<IControlCategory, bool> StumpExtractionFinalFelling = null;

        /// <summary>
        /// Created at the start of DoWork from the analysis area's forest database;
        /// getTreatmentUnitInfos depends on it being set.
        /// </summary>
        private ForestManager _forestManager;

        /// <summary>
        /// Reset in DoWork and OR-ed across domains, so once one domain has set-asides the
        /// set-aside step also runs for every later domain, over that domain's own list, which may
        /// be empty.
        /// </summary>
        private bool _hasSetAsides = false;
        public void DoWork()
        {
            bool treatmentsPastHorizon;
            _cancelled = false;
            _domainClassificationCancelled = false;
            OnStatusChanged(Resources.RerunSimulationProgramManager_Loading_treatment_units, 1);
            // The analysis area must be copied before the ForestManager is built, because the
            // manager is created from its forest database.
            _newSimulation.AnalysisArea = _sourceSimulation.AnalysisArea;
            _forestManager = new ForestManager(_newSimulation.AnalysisArea.ForestDb);

            // Guids come from the source run's result database, while their infos come from the
            // forest database; the difference in counts is what the warning below measures.
            var treatmentUnitGuids = getTreatmentUnitGuidsFromSimulationGuid();

            var treatmentUnitInfo = getTreatmentUnitInfos(treatmentUnitGuids).ToList();

            // Both lambdas read the TpgControlTable of a control category and are handed to the
            // checkerboard settings check.
            Func<IControlCategory, TreatmentManagement> getManagementSystem = ia => ia.GetControlTable<TpgControlTable>().ManagementSystem;
            Func<IControlCategory, bool> checkerboardRemainSeparate = ib => ib.GetControlTable<TpgControlTable>().CheckerboardKeepAsSeparate;

            // Units are matched against the forest database by the source run's unit guids; only
            // a shortfall warns, and a complete miss stops the rerun before anything is saved.
            if (treatmentUnitInfo.Count < treatmentUnitGuids.Count)
            {
                var prType = _container.ProgramType == ResultType.Simulation ? "simulation" : "optimization";
                if (treatmentUnitInfo.Count == 0)
                {
                    OutputWindow.OutputWarning("None of the treatment units from the selected " + prType + " were found in the current forest database.");
                    return;
                }
                OutputWindow.OutputWarning("Some of the treatment units from the selected " + prType + " could not be found in the current forest database.");
            }

            OnStatusChanged(Resources.TreatmentProgramManager_EvaluatingForestDomains, _activeTemplate.NumberOfBigSteps);
            // Returns null when a template handler reported a cancel, so the flag must be tested
            // before the result is used.
            var treatmentUnitsPerForestDomain = getTreatmentUnitsPerForestDomain(treatmentUnitInfo);
            if (_domainClassificationCancelled)
            {
                return;
            }

            // When the checkerboard settings check returns false, the run stops here with nothing
            // saved.
            if (!CheckerboardAllocator.VerifyForestDomainSettingsWithDialog(_activeTemplate, getManagementSystem, checkerboardRemainSeparate))
            {
                return;
            }

            StormConfigurationHandler.ClearCache();

            _logTrees = _logPeriods != null && _logPeriods.Count > 0;
            _hasSetAsides = false;
            _noDomains = treatmentUnitsPerForestDomain.Count(kv => kv.Value.Count > 0);
            // A setting of 0 means no thread limit, 1 means a purely sequential loop, and any
            // other value caps the degree of parallelism at that number.
            var threadspecification = AppSettingsManager.Settings<PerformanceSettings>().MaxNumberOfThreads;
            var unLimitedThreads = threadspecification == 0;
            var useParallel = threadspecification != 1;                                //1= no parallellization
            var treatmentAlternativesPerGuid = getAlternativesForTreatmentUnits(); ;
            // Maps each unit guid to the alternatives to rebuild; the out flag chooses, for every
            // unit, between recalculating programs and replaying the stored treatments.
            var treatmentInfos = ((SimulationReader)_sourceSimulation.GetResultReader()).GetSimulationTreatments(treatmentAlternativesPerGuid, out treatmentsPastHorizon);
            // A concurrent map because workers write to it; it is keyed by unit guid, so a unit
            // with several alternatives is stored once.
            ConcurrentDictionary<Guid, TreatmentUnit> logDictionary = new ConcurrentDictionary<Guid, TreatmentUnit>();
            _recentPrograms = new ConcurrentDictionary<Guid, FellingPrograms>();
            foreach (var kv in treatmentUnitsPerForestDomain)
            {
                var domain = kv.Key;
                OnStatusChanged(Resources.TreatmentProgramManager_Loading_title + kv.Key.Name, 1);
                var tUnitsInDomain = _forestManager.GetTreatmentUnits(kv.Value.ToList(), _sourceSimulation.NoOfPlanningPeriods + 15);

                List<TreatmentUnit> setAsideTUnits;
                // SetAside returns true when CancelFunc reported a cancel, and then the run ends
                // without saving; otherwise it hands back the units that were split off for
                // conservation.
                if (new NatureConservationAllocator(domain.DomainSettingsCategory.GetControlTable<NatureConservationControlTable>(), null).SetAside(tUnitsInDomain, out setAsideTUnits, CancelFunc))
                {
                    _cancelled = true;
                    return;
                }
                _hasSetAsides |= setAsideTUnits.Count > 0;
                setAsideTUnits.Sort();
                tUnitsInDomain.Sort();

                // Only children that carry a parent guid and a real set-aside type are registered,
                // so only their parents' programs get recorded during generation.
                foreach (var setAside in setAsideTUnits)
                {
                    if (setAside.ParentTreatmentUnitGuid.HasValue && setAside.SetAsideType != SetAsideType.None)  //The unit is a result of setasides
                    {
                        if (!_recentPrograms.ContainsKey(setAside.ParentTreatmentUnitGuid.Value))      //Add the parent id to enable search of last assigned program at generate, and NC checks
                            _recentPrograms[setAside.ParentTreatmentUnitGuid.Value] = null;
                    }
                }
                OnStatusChanged(Resources.TreatmentProgramManager_Generating_treatment_programs + domain.Name, kv.Value.Count);
                // The unit count sets the range split; each domain gets its own token source, so a
                // cancel never carries over to a later domain.
                var byThreads = tUnitsInDomain.Count;
                CancellationTokenSource cts = new CancellationTokenSource();
                // Each call builds its own generator, so parallel workers share no generator
                // state; a unit is stepped once before its alternatives are rebuilt, and a cancel
                // at that point sets the shared flag and skips the unit.
                var generateForTUnitIndex = new Action<int>(i =>
                {
                    TreatmentProgramGenerator tpg = new TreatmentProgramGenerator(_sourceSimulation.PeriodMidPoint, true, _sourceSimulation.NoOfPlanningPeriods, 1, _newSimulation.ResultTypes, _newSimulation.ForestDatabase, null)
                    {
                        TreatmentProposalSource = TreatmentProposalSource.ThisDomain,
                        EnforceTreatmentProposalApplication = true,
                        ReferenceYearForClimateModel = _sourceSimulation.ReferenceYear
                    };
                    var tUnit = tUnitsInDomain[i];
                    // Units are regenerated over the source run's planning horizon, not the
                    // horizon they were loaded with.
                    tUnit.PlanningHorizon = _sourceSimulation.NoOfPlanningPeriods;
                    var e = new CancelEventArgs();
                    OnStepped(e);
                    if (e.Cancel)
                    {
                        _cancelled = true;
                        return;
                    }
                    ICollection<TreatmentUnitAlternative> treatments;
                    // A unit with no stored treatments gets no program and is not logged.
                    if (treatmentInfos.TryGetValue(tUnit.TreatmentUnitGuid, out treatments))
                    {
                        foreach (var altInfo in treatments)
                        {
                            recreateTreatmentProgram(tpg, tUnit, domain, altInfo.Treatments, altInfo.AlternativeNo, treatmentsPastHorizon, _newSimulation, _sourceSimulation, altInfo.Proportion);
                            logDictionary[tUnit.TreatmentUnitGuid] = tUnit;
                        }
                    }
                    return;
                });
                if (useParallel)
                {
                    // Ranges of five indices are handed out, so 12 units give [0,5), [5,10) and
                    // [10,12); when threads are limited the partitioner is rebuilt with the degree
                    // of parallelism capped.
                    var pr = Partitioner.Create(0, byThreads, 5).AsParallel();
                    if(!unLimitedThreads)
                        pr=Partitioner.Create(0, byThreads, 5).AsParallel().WithDegreeOfParallelism(AppSettingsManager.Settings<PerformanceSettings>().MaxNumberOfThreads);
                    try
                    {
                        // The token check happens only between ranges, so a range that has already
                        // started finishes its loop; any later unit in it returns early because
                        // `_cancelled` is set.
                        pr.WithCancellation(cts.Token).ForAll(
                            delegate (Tuple<int, int> range)
                            {
                                if (_cancelled) return;
                                for (int i = range.Item1; i < range.Item2; i++)
                                    generateForTUnitIndex(i);
                                if (_cancelled)
                                    cts.Cancel();        //Cancels not-entered partitioner calls
                                return;
                            }
                            );
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (AggregateException ae)
                    {
                        // A single inner exception is rethrown as it is; several are merged into
                        // one exception whose message joins theirs with CRLF.
                        if (ae.InnerExceptions.Count == 1)
                            throw ae.InnerExceptions[0];
                        else
                            throw new Exception(string.Join("\r\n", ae.InnerExceptions.Select(ie => ie.Message)));
                    }
                }
                else
                {
                    // On cancellation the sequential path leaves the domain loop here, before the
                    // set-aside step, while the parallel path reaches the set-aside step and
                    // leaves at the token check at the end of the loop.
                    for (int i = 0; i < tUnitsInDomain.Count; i++)
                        generateForTUnitIndex(i);

                    if (_cancelled)
                        break;
                }

                // A set-aside unit whose parent received a program reuses that single program and
                // its domain; otherwise a control category is chosen for it. Each program built
                // this way is saved as the best program with a proportion of 1.
                if (_hasSetAsides)
                {
                    OnStatusChanged(Resources.TreatmentProgramManager_Generating_NC + domain.Name, setAsideTUnits.Count);
                    // This generator is not forced to apply this domain's treatment proposals,
                    // unlike the one built per unit above.
                    TreatmentProgramGenerator tpg = new TreatmentProgramGenerator(_sourceSimulation.PeriodMidPoint, true, _sourceSimulation.NoOfPlanningPeriods, 1, _newSimulation.ResultTypes, _newSimulation.ForestDatabase, null)
                    {
                        ReferenceYearForClimateModel = _sourceSimulation.ReferenceYear
                    };
                    foreach (var tUnit in setAsideTUnits)
                    {
                        FellingPrograms setAsideParent = null;
                        if (tUnit.ParentTreatmentUnitGuid.HasValue)
                            _recentPrograms.TryGetValue(tUnit.ParentTreatmentUnitGuid.Value, out setAsideParent);
                        TreatmentProgram NCProgram = null;
                        if (setAsideParent == null)
                        {
                            var cc = getControlCategoryForTreatmentUnit(tUnit, domain);
                            tUnit.ForestDomain = domain;
                            NCProgram = tpg.GenerateNCTreatmentProgram(tUnit, cc, domain.DomainSettingsCategory);
                        }
                        else
                        {
                            tUnit.ForestDomain = setAsideParent.ForestDomain;
                            // The parent entry must hold exactly one program;
                            // recreateTreatmentProgram always stores a one-element collection.
                            if (setAsideParent.Count != 1)
                                throw new Exception("Expected exactly one parent program");
                            NCProgram = tpg.GenerateNCTreatmentProgram(tUnit, setAsideParent[0], domain.DomainSettingsCategory);
                        }
                        if (NCProgram != null)
                        {
                            NCProgram.BestProgram = true;
                            NCProgram.Proportion = 1.0;
                            _newSimulation.SaveTreatmentProgram(NCProgram);
                        }
                        var e = new CancelEventArgs();
                        OnStepped(e);
                        if (e.Cancel)
                        {
                            _cancelled = true;
                            // Only the set-aside loop is left here; `_cancelled` stays set, so the
                            // final save is skipped.
                            break;
                        }
                        logDictionary[tUnit.TreatmentUnitGuid] = tUnit;
                    }
                }
                // Only the parallel path cancels this token, so this check does not fire for
                // sequential runs.
                if (cts.IsCancellationRequested)
                    break;
            }
            // Every early return above skips this block, so a cancelled or aborted run leaves the
            // new simulation unsaved.
            if (!_cancelled)
            {
                if (_logTrees)
                {
                    OnStatusChanged("Writing tree log", 1);
                    TreatmentUnitLogger treatmentUnitLogger = new TreatmentUnitLogger();
                    //To avoid thread problems in the treatmentUnitLogger, convert the Concurrentdictionary to list of projectmanager
                    treatmentUnitLogger.LogTreesInTreatmentUnitsToFile(logDictionary.Values.OrderBy(t => t.Description).ToList(), _logPeriods, _logSpecies, true);
                }
                OnStatusChanged(Resources.TreatmentProgramManager_Saving, 1);
                _newSimulation.Save();
            }
        }

        
        /// <summary>
        /// Returns the control category of the parent's first recorded program, or else the
        /// domain's first connection. When called from the set-aside step, the parent lookup has
        /// already failed, so the domain's first connection is what is returned there.
        /// </summary>
        private IControlCategory getControlCategoryForTreatmentUnit(TreatmentUnit tUnit, ForestDomain domain)
        {
            var domCCs = domain.ControlCategoryConnections;
            FellingPrograms parent = null;
            if (tUnit.ParentTreatmentUnitGuid.HasValue)               //Body was a child, so get its the parent program
                _recentPrograms.TryGetValue(tUnit.ParentTreatmentUnitGuid.Value, out parent);
            if (parent != null)
                return parent[0].ControlCategory;
            return domCCs.First().ControlCategory;
        }

        /// <summary>
        /// True when checkerboard management appears among the simulation's management systems.
        /// </summary>
        private bool simulationHasCheckerboardResults(Simulation simulation)
        {
            return simulation.ManagementSystems.Contains(TreatmentManagement.Checkerboard);
        }

        public event EventHandler<StatusEventArgs> StatusChanged;

        /// <summary>
        /// All three template handlers overwrite the flag with the latest answer, so a later call
        /// with Cancel left false clears an earlier cancel.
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
        /// Each template status change is counted as one step toward this operation's progress.
        /// </summary>
        private void _activeTemplate_StatusChanged(object sender, StatusEventArgs e)
        {
            var b = new CancelEventArgs();
            OnStepped(b);
            _domainClassificationCancelled = b.Cancel;
        }

        /// <summary>
        /// The caller reads e.Cancel afterwards; with no subscriber it stays false and the run goes
        /// on.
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
        /// Passed to the set-aside allocation as its cancel poll; it returns true once a
        /// WorkChanged handler sets Cancel.
        /// </summary>
        private bool CancelFunc()
        {
            var ce = new CancelEventArgs();
            OnWorked(ce);
            return ce.Cancel;
        }

        private void OnStatusChanged(string status, int steps)
        {
            if (StatusChanged != null)
                StatusChanged(this, new StatusEventArgs(status, steps));
        }

        /// <summary>
        /// Returns every unit guid stored under the source simulation's guid in the result
        /// database, in reader order.
        /// </summary>
        private ICollection<Guid> getTreatmentUnitGuidsFromSimulationGuid()
        {
            List<Guid> treatmentUnitGuids = new List<Guid>();
            var query = "select TreatmentUnitGUID from TreatmentUnit where SimulationGuid = '" + _sourceSimulation.SimulationGuid.ToString() + "'";

            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                db.Open();

                using (DbDataReader rdr = db.BuildDbCommand(query).ExecuteReader())
                {
                    while (rdr.Read())
                        treatmentUnitGuids.Add(rdr.GetGuid(0));
                }
            }

            return treatmentUnitGuids;
        }

        /// <summary>
        /// The handlers are attached only while the template evaluates and are always detached in
        /// finally, even on an exception. Since no cancel function is passed, cancellation arrives
        /// only through those events.
        /// </summary>
        private IDictionary<ForestDomain, IList<TreatmentUnitInfo>> getTreatmentUnitsPerForestDomain(ICollection<TreatmentUnitInfo> tUnitInfos)
        {
            try
            {
                _activeTemplate.StatusChanged += _activeTemplate_StatusChanged;
                _activeTemplate.WorkChanged += _activeTemplate_WorkChanged;
                _activeTemplate.ProgressChanged += _activeTemplate_ProgressChanged;
                _domainClassificationCancelled = false;

                var evaluatedDomain = _activeTemplate.EvaluateForestDomains(_project, tUnitInfos, false, cancelFunction: null);

                if (_domainClassificationCancelled)
                {
                    return null;
                }

                // The list is materialized before removal so that the dictionary is not changed
                // while it is being enumerated; domains that are excluded or empty are dropped.
                var exluded = evaluatedDomain.Keys.Where(key => key.Excluded || key.TreatmentUnitCount == 0).ToList(); //Nonused areas can have a number of TUs, regardless of included or not, so TUCount = 0 is also needed

                foreach (var ex in exluded)
                    evaluatedDomain.Remove(ex);

                return evaluatedDomain;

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
        /// Rebuilds one alternative of one unit. It looks up the control categories the source run
        /// used in its first and last periods and resolves them for the unit. It then either
        /// recalculates the program or replays the stored treatments and grows the unit, and
        /// finally trims and saves the result.
        /// </summary>
        private void recreateTreatmentProgram(TreatmentProgramGenerator tpg, TreatmentUnit tUnit, ForestDomain domain, IList<TreatmentInfo> treatments, int altNo, bool pastHorizon, Simulation targetSimulation, Simulation oldSimulation, double proportion)
        {
            SimulationReader reader = new SimulationReader(oldSimulation);
            var forestDomainDataTableName = reader.GetTableName(typeof(ForestDomainData));
            // Returns one control-category name per result period for this unit and alternative,
            // ordered by period, so the first and last rows give the first and last categories.
            var query = string.Format("select ControlCategory.ControlCategoryName from Result " +
                                         "join " + forestDomainDataTableName + " on " + forestDomainDataTableName + ".ResultGUID = Result.ResultGUID " +
                                         "join ControlCategory on ControlCategory.SimulationGuid = Result.SimulationGuid and ControlCategory.ControlCategoryNo = " + forestDomainDataTableName + ".TreatmentControlCategory " +
                                         "where Result.SimulationGuid = '{0}' ", oldSimulation.Guid) +
                                         string.Format("and Result.TreatmentUnitGUID = '{0}' ", tUnit.TreatmentUnitGuid) +
                                         string.Format("and Result.AlternativeNo = {0} order by Result.Period", altNo);

            var ccDataTable = reader.GetDataTable(query);
            IControlCategory firstCC = null;
            IControlCategory lastCC = null;
            IControlCategory connectedCC = null;

            var controlCategories = _project.GetItems(typeof(ControlCategory)).Cast<ControlCategory>().ToList();
            if (ccDataTable.Rows.Count > 0)
            {
                // Names are matched against the project's current control categories; a name no
                // longer in the project leaves the value null and triggers the fallback below.
                firstCC = controlCategories.FirstOrDefault(cc => cc.Name == (string)ccDataTable.Rows[0]["ControlCategoryName"]);
                lastCC = controlCategories.FirstOrDefault(cc => cc.Name == (string)ccDataTable.Rows[ccDataTable.Rows.Count - 1]["ControlCategoryName"]);
            }

            if (firstCC == null)
            {
                firstCC = domain.ControlCategoryConnections[0].ControlCategory;
            }

            if (lastCC == null)
            {
                // The fallback for the last category is the first guid of the domain's first
                // connection for the second generation; when that guid is not in the project, the
                // first category is used again.
                connectedCC = controlCategories.FirstOrDefault(cc => cc.Guid == domain.ControlCategoryConnections[0].Generation2CategoriesGuids[0]);
                lastCC = connectedCC ?? firstCC;
            }

            ForestDomainHandling.ControlCategoryConnection newConnection = new ForestDomainHandling.ControlCategoryConnection(firstCC, null, new List<Guid>() { lastCC.Guid });
            List<IControlCategoryPerGeneration> controlCategoryPerGenerationList = new List<IControlCategoryPerGeneration>() { newConnection };
            // The selector can replace the pair that was just built, so the categories actually
            // used are taken from its answer for this unit.
            var firstAndLastCC = new ControlCategorySelector(_project, new List<TreatmentUnit>() { tUnit }, controlCategoryPerGenerationList).ControlCategoriesFor(tUnit.TreatmentUnitGuid);
            firstCC = firstAndLastCC.First().Generation1Category;
            lastCC = firstAndLastCC.First().Generation2Categories.First();

            var managementSettingCategory = controlCategories.FirstOrDefault(cc => cc.DomainSettingsDefault);

            TreatmentUnitEngine tue = new TreatmentUnitEngine(firstCC);
            tue.TreatmentProposalSource = TreatmentProposalSource.ThisDomain;
            tUnit.ForestDomain = domain;

            var dynamicSimulation = oldSimulation.PeriodMidPoint;
            var regimeInterval = 5;
            // The regime interval is 5 periods, so the price index is 2.5 for period-midpoint runs
            // and 5 otherwise.
            double[] priceIndex = dynamicSimulation ? new double[] { 0.5 * regimeInterval } : new double[] { regimeInterval };
            PeriodHandler.UpdateSimulationParametersStrategic(dynamicSimulation);

            tUnit.TreatmentControlCategory = firstCC;
            TreatmentProposalCollection proposals;
            bool recalc_active;
            // Treatments that reach past the horizon are turned into proposals without a horizon
            // limit and replayed; otherwise proposals are limited to the source horizon and the
            // program is recalculated.
            if (pastHorizon)
            {
                proposals = TreatmentProposalManager.CreateProposals(treatments);
                recalc_active = false;
            }
            else
            {
                proposals = TreatmentProposalManager.CreateProposals(treatments, true, _sourceSimulation.NoOfPlanningPeriods);
                recalc_active = true;
            }
            // Regional applications always take the replay path, whatever the horizon flag says.
            if (ProgramBase.IsRegionalApplication())         //Cannot recalculate on the template settings, only the nc and silvsys separate categories.
                recalc_active = false;
                
            if (proposals != null && proposals.Count > 0)
            {
                tUnit.AddTreatmentProposal(TreatmentProposalSource.ThisDomain, proposals);
            }
            TreatmentProgram program;
            if(recalc_active)
            {
                // At most one program is expected for the single category pair; a second one
                // raises an exception.
                var retProgramList = tpg.GenerateTreatmentPrograms(tUnit, firstAndLastCC, domain.DomainSettingsCategory, null);
                if(retProgramList.Count>1)
                    throw new Exception("More than 1 program created");
                program = retProgramList[0];
                // The entry is overwritten only when the unit was registered as a set-aside
                // parent.
                if (_recentPrograms.ContainsKey(tUnit.TreatmentUnitGuid))
                {
                    _recentPrograms[tUnit.TreatmentUnitGuid] = new FellingPrograms(new List<TreatmentProgram>() { program });
                }
            }
            else
            {
                TreatmentProposalManager treatmentProposalHandler = new TreatmentProposalManager(false, true, priceIndex, ForestFuelThinning != null && ForestFuelThinning(firstCC), ForestFuelSelection != null && ForestFuelSelection(firstCC), ForestFuelFinalFelling != null && ForestFuelFinalFelling(firstCC), StumpExtractionFinalFelling != null && StumpExtractionFinalFelling(firstCC));
                RegenerationSpecification origSpec = firstCC.GetControlTable<TreatmentModelControlTable>().GetRegenerationSpecificationForTreatmentUnit(tUnit);
                tue.Initialize(tUnit, origSpec, priceIndex, true, true);
                treatmentProposalHandler.ApplyTreatmentProposals(tUnit, firstCC, lastCC, managementSettingCategory, TreatmentProposalSource.ThisDomain, false);

                var sourceMgmtCategory = firstCC.GetControlTable<TpgControlTable>();
                // When the category has no TpgControlTable, tree selection is used as the
                // management system.
                var managementsystem = sourceMgmtCategory == null ? TreatmentManagement.TreeSelection : sourceMgmtCategory.ManagementSystem;

                // Growth continues until the current period reaches the horizon minus one; with 10
                // planning periods the unit grows until CurrentPeriod is 9.
                while (tUnit.CurrentPeriod < (_sourceSimulation.NoOfPlanningPeriods - 1))
                    tue.Grow(tUnit, true);

                program = new TreatmentProgram(tUnit, _newSimulation.ResultTypes, managementsystem);
                if (_recentPrograms.ContainsKey(tUnit.TreatmentUnitGuid))
                    _recentPrograms[tUnit.TreatmentUnitGuid] = new FellingPrograms(new List<TreatmentProgram>() { program });
            }

            //Truncate any results that will surpass the planninghorizon of the target simulation
            truncateTreatmentProgram(program, oldSimulation.NoOfPlanningPeriods);
            program.BestProgram = true;
            program.Proportion = proportion;
            targetSimulation.SaveTreatmentProgram(program);
        }

        /// <summary>
        /// Removes the results beyond `length` in place and returns the same instance; with 12
        /// results and a length of 10, two are removed starting at index 10, and a program that is
        /// already short enough is left unchanged.
        /// </summary>
        private TreatmentProgram truncateTreatmentProgram(TreatmentProgram program, int length)
        {
            int truncatedLength = program.Results.Count - length;
            if (truncatedLength > 0)
                program.Results.RemoveRange(length, truncatedLength);

            return program;
        }

        /// <summary>
        /// An optimization source yields the chosen alternative and its proportion for each unit. A
        /// simulation source yields alternative 1 from a two-column query, so its proportion
        /// defaults to 1.0.
        /// </summary>
        private ICollection<TreatmentUnitAlternative> getAlternativesForTreatmentUnits()
        {
            string query = null;
            List< TreatmentUnitAlternative > alternativeList = new List< TreatmentUnitAlternative >();
            if (_container.ProgramType == ResultType.Optimization)
            {
                query = "select TreatmentUnitGuid, AlternativeNo, Proportion from OptimizationResult where OptimizationGuid = '" + _container.Guid.ToString() + "'";
            }
            else if (_container.ProgramType == ResultType.Simulation)
            {
                query = "select TreatmentUnitGuid, 1 from TreatmentUnit where SimulationGuid = '" + _container.Guid.ToString() + "'";
            }

            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                db.Open();

                using (DbDataReader rdr = db.BuildDbCommand(query).ExecuteReader())
                {
                    // Only a third column is read as a proportion; a float or double column is
                    // accepted, and any other type throws before any row is read.
                    var dataType = rdr.FieldCount > 2 ? rdr.GetFieldType(2) : null;

                    Func<DbDataReader, int, object> typeConverter = null;

                    if(dataType == null)
                         typeConverter = (r, i) => 1.0;
                    else if(dataType == typeof(float))
                         typeConverter = (r, i) => r.GetFloat((i));
                    else if(dataType == typeof(double))
                         typeConverter = (r, i) => r.GetDouble(i);
                    else throw new InvalidOperationException("Unsupported data type for Proportion column.");


                    while (rdr.Read())
                    {
                        var tUnitGuid = rdr.GetGuid(0);
                        var altNo = rdr.GetInt32(1);
                        object value = typeConverter(rdr,2);

                        // The boxed proportion is widened to double, so float and double columns
                        // give the same kind of alternative.
                        TreatmentUnitAlternative treatmentUnitAlternative = new TreatmentUnitAlternative(tUnitGuid, altNo, Convert.ToDouble(value));
                        alternativeList.Add(treatmentUnitAlternative);
                    }
                }
            }
            return alternativeList;
        }
    }
}
