/*
 * Keeps the list of simulation runs stored in the current project's result database and tells
 * listeners when runs or optimizations change. The constructor subscribes to active-project
 * changes and to the settings dialog closing, and SetProject binds to a project. Every reload path
 * goes through loadSimulations: a project switch, a TargetDb change on the project's
 * ResultConfiguration, or a changed ShowAllResults setting. loadSimulations rebuilds the same list
 * object and either opens a ResultDb or clears it. New simulations are numbered from that list but
 * are not added to it, and most database calls assume a ResultDb is open. Dispose only detaches
 * the event handlers.
 */
using System.ComponentModel;
using System.Data.OleDb;
using System.Reflection;
using System.Security;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ValueModel;
using AnalysisArea = Teldevex.Heureka.DomainLayer.Forest.AnalysisArea;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public class SimulationManager : IResultManager, IDisposable
    {
        #region Tables expected to be present in a valid ResultDatabase
        /// <summary>
        /// Table names a valid result database is expected to contain.
        /// </summary>
        public static readonly string[] RequiredTables = new string[] { "CONTROLCATEGORY", "PARAMETER", "RESULT", "RESULTTYPE", "SIMULATION", "TREATMENTUNIT" };
        #endregion

        private IProjectService _projectService;
        private IProject _project;
        private AnalysisArea _analysisArea;
        /// <summary>
        /// Created once in the constructor and afterwards only cleared and refilled, so bound views
        /// keep the same list instance across reloads.
        /// </summary>
        private ExtendedBindingList<Simulation> _simulations;
        /// <summary>
        /// Null whenever there is no project, or its ResultConfiguration has no usable target
        /// database. NewSimulation throws in that state, and the other database calls here need it
        /// set.
        /// </summary>
        private ResultDb _resultDb;
        private bool _disposed;
        /// <summary>
        /// The last ShowAllResults value seen. It is compared after the settings dialog closes to
        /// decide whether a reload is needed.
        /// </summary>
        private bool _showAllSimulations;

        /// <summary>
        /// Backing delegate for the OptimizationsDeleted event, kept private so the internal notify
        /// methods can invoke it directly.
        /// </summary>
        private event EventHandler<EventArgs<List<Guid>>> _onOptimizationsDeleted;

        #region Constructors

        /// <summary>
        /// SetProject runs last because it loads simulations and raises ResultChanged, so the list
        /// and subscriptions must exist first. Both subscriptions are removed again in Dispose.
        /// </summary>
        internal SimulationManager(IProject project)
        {
            _simulations = new ExtendedBindingList<Simulation>();

            _projectService = Service<IProjectService>.Get();
            _projectService.ActiveProjectChanged += _projectService_ActiveProjectChanged;
            _showAllSimulations = AppSettingsManager.Settings<GeneralAppSettings>().ShowAllResults;
            AppSettingsManager.AppSettingsDialogClosed += CheckForShowAllSimulationsChange;

            SetProject(project);
        }

        #endregion

        #region public properties

        /// <summary>
        /// Get the current simulations list handled by <see cref="ResultManager" />
        /// </summary>
        public ExtendedBindingList<Simulation> Simulations
        {
            get { return _simulations; }
        }

        /// <summary>
        /// The index of a simulation in the strategic simulation list
        /// </summary>
        /// <param name="index"></param>
        /// <returns>Strategic simulation list index if the simulation is in the list
        /// <para>-1 if the simulation is not in the list or if the index is out of range</para></returns>
        public int GetStrategicSimulationIndex(int index)
        {
            return getSimulationTypeIndex(index, SimulationType.Strategic);
        }

        /// <summary>
        /// The index of a simulation in the tactical simulation list
        /// </summary>
        /// <param name="index"></param>
        /// <returns>Tactical simulation list index if the simulation is in the list
        /// <para>-1 if the simulation is not in the list or if the index is out of range</para></returns>
        public int GetTacticalSimulationIndex(int index)
        {
            return getSimulationTypeIndex(index, SimulationType.Tactical);
        }

        //Return the index of the specifed simultioation within the simulation type if the simulation is that type.
        private int getSimulationTypeIndex(int index, SimulationType simType)
        {
            // Counts the entries of the same type that come before index. Example: for the list
            // Strategic, Tactical, Strategic, Tactical, index 2 with Strategic gives 1, while
            // index 1 with Strategic gives -1 because that entry is Tactical.
            if (index < 0 || index >= _simulations.Count || _simulations[index].SimulationType != simType)
            {
                return -1;
            }

            int typeIndex = 0;
            for (int i = 0; i < index; i++)
            {
                if (_simulations[i].SimulationType == simType)
                {
                    typeIndex++;
                }
            }
            return typeIndex;
        }

        /// <summary>
        /// Get current list of Strategic simulations
        /// </summary>
        public IList<Simulation> StrategicSimulations
        {
            get
            {
                // PredefinedTreatments runs are included here, whereas GetStrategicSimulationIndex
                // and GetHeaders(Strategic) match Strategic only, so positions in this list need
                // not line up with that index. Each call returns a new list.
                return _simulations.Where(s => s.SimulationType == SimulationType.Strategic || s.SimulationType == SimulationType.PredefinedTreatments).ToList();
            }
        }

        /// <summary>
        /// Get current list of Tactical simulations
        /// </summary>
        public IList<Simulation> TacticalSimulations
        {
            get
            {
                // Builds a fresh list on each call, so changing it does not change Simulations.
                var retlist = new List<Simulation>();
                foreach (Simulation sim in _simulations)
                {
                    if (sim.SimulationType == SimulationType.Tactical)
                    {
                        retlist.Add(sim);
                    }
                }
                return retlist;
            }
        }

        #endregion

        public IProject Project
        {
            get
            {
                return _project;
            }
        }

        /// <summary>
        /// Create a new <see cref="Simulation" />
        /// </summary>
        /// <param name="simulationType">Simulation type</param>
        /// <param name="selectedTypes">List of result types to use or null for all types</param>
        /// <param name="description">A description of the simulation</param>
        public Simulation NewSimulation(SimulationType simulationType, IList<Type> selectedTypes,
                                        string description = "")
        {
            // A null list of types gives an empty dictionary, so the simulation gets no result
            // properties rather than all of them.
            IDictionary<Type, IList<ResultProperty>> selectedProperties = getPropertiesFromTypes(selectedTypes);
            return NewSimulation(simulationType, selectedProperties, description);
        }

        /// <summary>
        /// Convert list of result data types into full list of corresponding result data properties
        /// to be passed to simulation results
        /// </summary>
        private IDictionary<Type, IList<ResultProperty>> getPropertiesFromTypes(IList<Type> selectedTypes)
        {
            // Only properties without a BrowsableAttribute, or with Browsable true, are kept. A
            // type listed twice simply rebuilds the same entry.
            var retval = new Dictionary<Type, IList<ResultProperty>>();
            if (selectedTypes != null)
            {
                foreach (Type t in selectedTypes)
                {
                    var properties = new List<ResultProperty>();
                    foreach (PropertyInfo pi in t.GetProperties())
                    {
                        BrowsableAttribute attr = (BrowsableAttribute)Attribute.GetCustomAttribute(pi, typeof(BrowsableAttribute));
                        if (attr == null || attr.Browsable)
                        {
                            // A SpeciesCollection property yields two entries: one covering every
                            // SpeciesGroupCode value and the plain one added below. Example: a
                            // type with three browsable properties, one of them a
                            // SpeciesCollection, maps to four ResultProperty entries.
                            if (pi.PropertyType == typeof(SpeciesCollection))
                            {
                                // Put out one result property per species group
                                properties.Add(new ResultProperty(pi, TreatmentUnitResultType.Treatment,
                                                                  (SpeciesGroupCode[])Enum.GetValues(typeof(SpeciesGroupCode))));
                            }
                            // To get species groups in all cases, we currently still must put out another one
                            properties.Add(new ResultProperty(pi, TreatmentUnitResultType.Treatment, new SpeciesGroupCode[0]));
                        }
                    }
                    retval[t] = properties;
                }
            }
            return retval;
        }

        /// <summary>
        /// Builds properties for a fixed set of result data types and passes them, together with
        /// this manager, to Simulation.InitFullResultDatabase, where the database work happens.
        /// </summary>
        public void InitFullResultDatabase()
        {
            var selectedTypes = new List<Type> {
                typeof (AlternativeSummaryData), typeof (Biomass.BiomassData), typeof (CarbonAndNitrogen.CarbonAndNitrogenData),
                typeof (DeadWoodModel.DeadWoodData), typeof (TreatmentModel.DiameterClassCuttingsData),
                typeof (ProductionModel.EvenAgedData), typeof (ForestData), typeof (ForestDomainHandling.ForestDomainData),
                typeof (GrowthData), typeof (HabitatModel.HabitatData), typeof (MortalityData), typeof (EcosystemServices.RecreationData),
                typeof (SpeciesData), typeof (Statistics.StatisticsData), typeof (TreatmentModel.TreatmentData),
                typeof (UserDefined.UserResultData), typeof (ValueData), typeof (LandUse.LandUseData)
            };
            IDictionary<Type, IList<ResultProperty>> properties = getPropertiesFromTypes(selectedTypes);

            Simulation.InitFullResultDatabase(this, properties);
        }

        /// <summary>
        /// Create a new <see cref="Simulation" />
        /// </summary>
        /// <param name="simulationType">Simulation type</param>
        /// <param name="selectedProperties">List of result data properties to use or null for all</param>
        /// <param name="description">A description of the simulation</param>
        public Simulation NewSimulation(SimulationType simulationType, IDictionary<Type, IList<ResultProperty>> selectedProperties,
                                        string description)
        {
            return NewSimulation(simulationType, selectedProperties, description, 0, 0);
        }

        /// <summary>
        /// Create a new <see cref="Simulation" />
        /// </summary>
        /// <param name="simulationType">Simulation type</param>
        /// <param name="selectedProperties">List of result data properties to use or null for all</param>
        /// <param name="description">A description of the simulation</param>
        /// <param name="referenceYear">Calendar year corresponding to period 0</param>
        /// <param name="startYear">Calendar year to start simulation</param>
        public Simulation NewSimulation(SimulationType simulationType, IDictionary<Type, IList<ResultProperty>> selectedProperties,
                                        string description, int referenceYear, int startYear)
        {
            // selectedProperties must not be null, because its keys are read before any check. An
            // empty dictionary passes every check below.
            ICollection<Type> selectedTypes = selectedProperties.Keys;

            // A result database exists only after loadSimulations has found a usable target
            // database for the project.
            if (_resultDb == null)
            {
                throw new InvalidOperationException("New simulations cannot be created unless target database has been set");
            }
            else if (simulationType != SimulationType.Strategic && simulationType != SimulationType.Tactical
              && simulationType != SimulationType.PredefinedTreatments && simulationType != SimulationType.StartYear)
            {
                throw new ArgumentOutOfRangeException("simulationType", "Not allowed type of simulation.");
            }

            foreach (Type t in selectedTypes)
            {
                // Every key type must carry TreatmentUnitResultAttribute. A single type without it
                // rejects the whole call before anything is created.
                if (Attribute.GetCustomAttribute(t, typeof(TreatmentUnitResultAttribute)) == null)
                {
                    throw new ArgumentException("Results can only be saved for types that have a TreatmentUnitResultAttribute set");
                }
            }

            // The new number is one above the highest number among the loaded simulations of all
            // types, not their count. Example: numbers 1, 2 and 5 give 6, and an empty list gives
            // 1.
            int maxno = _simulations.Count == 0 ? 0 : _simulations.Max(t => t.SimulationNo);

            // Created with a new guid but not added to Simulations. The list changes only through
            // a reload or a deletion.
            var retval = new Simulation(this, simulationType, Guid.NewGuid(), maxno + 1, selectedProperties,
                                        referenceYear, startYear);
            // A blank or whitespace description leaves the Simulation's own default in place.
            // description must not be null, because Trim is called on it.
            if (description.Trim().Length > 0)
            {
                retval.Description = description;
            }
            retval.NativeToProject = true;
            return retval;
        }

        //just for standard simulations and interface
        public IDictionary<Guid, double[]> GetHarvestedTreatmentUnits(IOptimization optimization, int maxPeriod)
        {
            // Passes straight through to the result database, which must be loaded.
            return _resultDb.GetHarvestedTreatmentUnitsInOptimization(optimization, maxPeriod);
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only managed cleanup is done: the two event subscriptions made in the constructor are
        /// removed. The _disposed flag makes any later call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Free other state (managed objects).
                // Unsubscribe from events
                _projectService.ActiveProjectChanged -= _projectService_ActiveProjectChanged;
                AppSettingsManager.AppSettingsDialogClosed -= CheckForShowAllSimulationsChange;
            }
            _disposed = true;
        }

        #endregion

        internal ResultDb ResultDb
        {
            get
            {
                return _resultDb;
            }
        }

        internal Forest.DB.ForestDb ForestDb
        {
            get
            {
                // Throws when the project has no AnalysisArea or that area has no forest database.
                // Otherwise each access wraps the area's database in a new ForestDb object.
                if (_analysisArea?.ForestDb == null)
                {
                    throw new HeurekaModelErrorException("Forest database not set.");
                }
                return new Forest.DB.ForestDb(_analysisArea.ForestDb);
            }
        }



        /// <summary>
        /// Get the next result id unless a delegate has been assigned to do that.
        /// The delegate is used in scripting where we have no result db attached nut
        /// need to count the results across a few simulations.
        /// </summary>
        public long GetNextResultId()
        {
            // A delegate set by scripting takes precedence. Without it, the id comes from the
            // result database, which then must be loaded.
            return NextResultIdFunc?.Invoke() ?? _resultDb.GetNextResultId();
        }

        /// <summary>
        /// In scripting, the delegate that gets the next result-id
        /// </summary>
        public Func<long> NextResultIdFunc { get; set; }

        #region privle methods

        /// <summary>
        /// List change events are turned off while the list is cleared and refilled, then turned
        /// back on and replaced by a single ResultAdded notification for the whole reload. When
        /// there is no project or no target database, the list stays empty and the method returns
        /// before that notification.
        /// </summary>
        private void loadSimulations()
        {
            // Reset all simulations
            _simulations.RaiseListChangedEvents = false;

            _simulations.Clear();
            if (_project == null)
            {
                _resultDb = null;
                _simulations.RaiseListChangedEvents = true;
                _simulations.ResetBindings();
                return;
            }
            ResultConfiguration resultconfig = (ResultConfiguration)_project.GetItem(typeof(ResultConfiguration));

            // Any of these leaves the manager without a result database: no ResultConfiguration,
            // no target database, a provider value of 0, or an empty connection string.
            if (resultconfig == null || resultconfig.TargetDb == null || resultconfig.TargetDb.Provider == 0 || resultconfig.TargetDb.ConnectionString.Length == 0)
            {
                _resultDb = null;
                _simulations.RaiseListChangedEvents = true;
                _simulations.ResetBindings();
                return;
            }
            else
            {
                _resultDb = new ResultDb(resultconfig.TargetDb, _project.ProjectGuid, 120);
            }

            // The setting is read fresh here rather than taken from _showAllSimulations, so every
            // reload path uses the current value.
            bool showAllResults = AppSettingsManager.Settings<GeneralAppSettings>().ShowAllResults;
            ExtendedBindingList<Simulation> sims = _resultDb.ExistingSimulations(this, null, showAllResults);
            // New items are allowed only for the AddRange call and are locked again right after
            // it.
            _simulations.AllowNew = true;

            _simulations.AddRange(sims, false);

            _simulations.RaiseListChangedEvents = true;
            _simulations.AllowNew = false;
            notifyResultChanged(ResultChangeType.ResultAdded);
        }

        /// <summary>
        /// On changes in any property in a project, check if it is really the
        /// target db of the current project that has been modified and reload
        /// accordingly.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _project_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of TargetDb on a ResultConfiguration triggers a reload. Any other
            // property change on the project is ignored.
            if ((sender as ResultConfiguration != null) && (e.PropertyName == "TargetDb"))
            {
                // Here we need to reload list etc
                loadSimulations();
            }
        }

        /// <summary>
        /// Assigns a new project (will reset result handler).
        /// Sets the static instance of current result manager.
        /// </summary>
        /// <param name="project"></param>
        public void SetProject(IProject project)
        {
            // The handler is removed from the old project first. This stops its changes from
            // reloading this manager, and setting the same project again does not subscribe twice.
            if (_project != null)
            {
                _project.PropertyChanged -= _project_PropertyChanged;
            }

            _project = project;

            if (_project != null)
            {
                // If GetItem returns null, _analysisArea is null and the ForestDb property throws
                // when used.
                _analysisArea = (AnalysisArea)_project.GetItem(typeof(AnalysisArea));
                _project.PropertyChanged += _project_PropertyChanged;
            }
            else
            {
                _analysisArea = null;
            }

            // Always reloads, even when the same project is set again, and raises ResultChanged
            // through loadSimulations.
            loadSimulations();
        }

        private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
        {
            // Keeps this manager bound to whatever project the project service reports as active.
            SetProject(_projectService.ActiveProject);
        }

        /// <summary>
        /// Matches the DeletedOptimizations event of SimulationDeleter, so it can be hooked to one
        /// and forward the collected guids to OptimizationsDeleted listeners.
        /// </summary>
        public void OnOptimizationsDeleted(object sender, EventArgs<List<Guid>> e)
        {
            notifyOptimizationsDeleted(e.Argument);
        }

        /// <summary>
        /// Check if the ShowAllResults option has changed and reload the simulations if so.
        /// </summary>
        private void CheckForShowAllSimulationsChange(object sender, EventArgs e)
        {
            bool showAllResults = AppSettingsManager.Settings<GeneralAppSettings>().ShowAllResults;
            // Closing the settings dialog without changing ShowAllResults does not reload.
            if (_showAllSimulations != showAllResults)
            {
                _showAllSimulations = showAllResults;
                loadSimulations();
            }
        }

        internal void notifyOptimizationsDeleted(Guid optimizationGuid)
        {
            // Wraps a single guid in a list, so listeners always receive a list.
            var deletedOptimizations = new List<Guid> {optimizationGuid};
            notifyOptimizationsDeleted(deletedOptimizations);
        }

        internal void notifyOptimizationsDeleted(List<Guid> optimizations)
        {
            if (_onOptimizationsDeleted != null)
            {
                _onOptimizationsDeleted(this, new EventArgs<List<Guid>>(optimizations));
            }
        }

        //This is to make it possible for clients to
        //notify the manager about changed simulations.
        public void NotifyResultChanged(ResultChangedEventArgs e)
        {
            if (ResultChanged != null)
            {
                ResultChanged(this, e);
            }
        }

        /// <summary>
        /// Internal version of NotifyResultChanged supporting addedid, must not be used outside here for now
        /// since it causes problems between optimizations and simulations (no id available).
        /// </summary>
        /// <param name="type"></param>
        /// <param name="addedGuid"></param>
        internal void notifyResultChanged(ResultChangeType type, Guid? addedGuid = null)
        {
            if (ResultChanged != null)
            {
                // addedGuid defaults to null, which is what every call in this class passes.
                var rce = new ResultChangedEventArgs(type, addedGuid);
                ResultChanged(this, rce);
            }
        }

        #endregion

        // Will reload all simulations in the result db.
        // Needed after a new simulation has been created in some cases to pick up
        // the mid and max year to display them in the guitables.
        // As this will cause all simulations to reload, the ResultWorker will check
        // for any current opt-running when doing saves and not allow saving while
        // a background opt is runnning.
        internal void ReloadSimulations()
        {
            loadSimulations();
        }

        // Reload a particular simulation, identified by the specified guid
        // use when a simulation has been updated by itself and none of the other
        // simulations should be touched.
        internal void ReloadSimulation(Guid simulationGuid)
        {
            // All simulations are read back from the result database and the one with the guid is
            // picked. If the database no longer has it, the list is left untouched.
            bool showAllResults = AppSettingsManager.Settings<GeneralAppSettings>().ShowAllResults;
            Simulation sim = _resultDb.ExistingSimulations(this, null, showAllResults).FirstOrDefault(s => s.Guid == simulationGuid);
            if (sim == null)
            {
                return;
            }
            // Find builtsim for guid
            for (int i = 0; i < _simulations.Count; i++)
            {
                // Only replaces an entry already in the list. A simulation found in the database
                // but not loaded locally is not added.
                if (_simulations[i].Guid == simulationGuid)
                {
                    // The list's AllowEdit setting is saved and restored around the replacement,
                    // so it is the same afterwards.
                    bool allowedit = _simulations.AllowEdit;
                    _simulations.AllowEdit = true;
                    _simulations[i] = sim;
                    _simulations.AllowEdit = allowedit;
                    break;
                }
            }
        }

        #region IResultManager implementation
        /// <summary>
        /// Processing of optimizations has been deleted
        /// </summary>
        public event EventHandler<EventArgs<List<Guid>>> OptimizationsDeleted
        {
            // The accessors forward to the private delegate, which notifyOptimizationsDeleted
            // invokes.
            add { _onOptimizationsDeleted += value; }
            remove { _onOptimizationsDeleted -= value; }
        }

        /// <summary>
        /// Simulations has been changed or added...
        /// </summary>
        public event EventHandler<ResultChangedEventArgs> ResultChanged;

        public List<IResultHeader> GetHeaders()
        {
            var retval = new List<IResultHeader>();

            if (_simulations == null)
            {
                loadSimulations();
            }
            foreach (Simulation sim in _simulations)
            {
                retval.Add(sim);
            }

            return retval;
        }

        public List<IResultHeader> GetHeaders(SimulationType simulationType)
        {
            if (_simulations == null)
            {
                loadSimulations();
            }
            // Uses an exact type match, so asking for Strategic does not include
            // PredefinedTreatments runs.
            return _simulations.Where(sim => sim.SimulationType == simulationType).Cast<IResultHeader>().ToList();
        }

        /// <summary>
        /// The header must be a Simulation, otherwise the cast throws InvalidCastException. The
        /// deletion itself is left to Simulation.
        /// </summary>
        public void DeleteResult(IResultHeader header)
        {
            ((Simulation)header).Delete();
        }

        /// <summary>
        /// Same cast rule as DeleteResult. Saving is left to the Simulation.
        /// </summary>
        public void SaveResult(IResultHeader header)
        {
            ((Simulation)header).Save();
        }

        public IList<IOptimization> GetOptimizations()
        {
            // The current ShowAllResults value is read and passed on every call.
            bool showAllResults = AppSettingsManager.Settings<GeneralAppSettings>().ShowAllResults;
            return _resultDb.GetOptimizations(this, showAllResults);
        }

        public IList<IOptimization> GetOptimizations(SimulationType simulationType)
        {
            bool showAllResults = AppSettingsManager.Settings<GeneralAppSettings>().ShowAllResults;
            return _resultDb.GetOptimizations(this, simulationType, showAllResults);
        }

        public IList<Simulation> GetMonteCarloSimulations(Guid parentSimulationGuid)
        {
            return _resultDb.GetMonteCarloSimulations(this, null, parentSimulationGuid);
        }

        public IList<IOptimization> GetMonteCarloOptimizations(IOptimization parentOptimization)
        {
            return _resultDb.GetMonteCarloOptimizations(this, parentOptimization);
        }

        public void UpdateOptimizationDescription(IResultHeader optimization, string newDescription)
        {
            _resultDb.UpdateOptimizationDescription(optimization, newDescription);
            // Listeners get ResultChanged only after the database update has returned.
            notifyResultChanged(ResultChangeType.ResultChanged);
        }

        internal void TriggerOptimizationsChangedEvent()
        {
            notifyResultChanged(ResultChangeType.ResultChanged);
        }

        public void DeleteOptimization(IResultHeader optimization)
        {
            // Runs in this order: database delete, then ResultDeleted to result listeners, then
            // OptimizationsDeleted with this optimization's guid.
            _resultDb.DeleteOptimization(optimization);
            notifyResultChanged(ResultChangeType.ResultDeleted);
            notifyOptimizationsDeleted(optimization.Guid);
        }

        public bool SimulationStartedWithPeriodMidth(IOptimization optimization)
        {
            // True when the year the result database reports for period 1 of the optimization is
            // below 5.
            return _resultDb.GetYearAtPeriod1(optimization) < 5;
        }
        #endregion
    }
}
