/*
 * Buffers the output of one simulation run, writes it to the result database, and builds SQL
 * select statements over stored results. A new run starts from its chosen result types:
 * mapResultColumns turns them into column mappers and fills a static table/column lookup, then
 * initializeProject buffers the project-level rows. Each SaveTreatmentProgram call numbers the
 * program's alternative and buffers unit, period-result and treatment rows, and SavePartial
 * flushes them once more than 9000 period aggregates have piled up. Save writes what remains,
 * marks the instance saved and lists it in the SimulationManager. Saved or loaded instances reject
 * new programs but answer lazy, cached queries. A static lock serializes buffering and partial
 * saves across all instances.
 */
using DotSpatial.Data;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.Persistence;
using Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ResultDatabase;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.UserDefined;
using Teldevex.Heureka.DomainLayer.UserMortality;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// A representation of a specific simulation of a project. Supports saving dynamic results. 
    /// </summary>
    
    public class Simulation : ISimulation, IResultHeader
    {
        #region Static

        #region Fields
        private static bool _columnDictionariesInitialized = false;
        private static object _concLock = new object();

        //host column-mappers
        private static readonly Dictionary<PropertyInfo, ColumnMapper> TreatmentUnitColumnDictionary = new Dictionary<PropertyInfo, ColumnMapper>();
        /// <summary>
        /// Like the treatment-unit dictionary above, these per-property column maps are static, so
        /// every Simulation instance in the process shares them.
        /// </summary>
        private static readonly Dictionary<PropertyInfo, ColumnMapper> SiteDataColumnDictionary = new Dictionary<PropertyInfo, ColumnMapper>();
        private static readonly Dictionary<PropertyInfo, ColumnMapper> StandObjectDataColumnDictionary = new Dictionary<PropertyInfo, ColumnMapper>();
        private static readonly Dictionary<PropertyInfo, ColumnMapper> ExternalDataColumnDictionary = new Dictionary<PropertyInfo, ColumnMapper>();

        //Keys of first dictionary are HostTable-names, keys of inner dictionaries are DbColumnNames
        //Property containerTypeInfo.DeclaringType.Name
        private static readonly Dictionary<string, Dictionary<string, ResultProperty>> ColumnNamesToResultPropertyMapping = new Dictionary<string, Dictionary<string, ResultProperty>>();
        #endregion

        /// <summary>
        /// Static, so one lock covers SaveTreatmentProgram and SavePartial for every Simulation
        /// instance at once. Two runs buffering in parallel therefore take turns rather than
        /// interleaving.
        /// </summary>
        private static readonly object dataLock = new object();
        #endregion


        #region Fields
        /// <summary>
        /// Gives access to the project, the result and forest databases, the shared result-id
        /// counter and the bound simulation list.
        /// </summary>
        private readonly SimulationManager _simulationManager;
        /// <summary>
        /// True until the base rows (forest domains, user definitions, control categories,
        /// parameters, mortality classes) have been written. Both SavePartial and Save check it so
        /// those rows are written exactly once.
        /// </summary>
        private bool _firstPartialSave = true;

        /// <summary>
        /// The lists below are write buffers for one batch. SavePartial and Save empty most of them
        /// in their finally blocks, so each row is written at most once.
        /// </summary>
        private readonly List<TreatmentUnitResultEntity> _resultTreatmentUnits = new List<TreatmentUnitResultEntity>(); //Visningsdatabas TreatmentUnitResult
        private readonly List<SiteDataResultEntity> _resultSiteData = new List<SiteDataResultEntity>(); //Visningsdatabas SiteData
        private readonly List<StandObjectResultEntity> _resultStandObjectData = new List<StandObjectResultEntity>(); //Visningsdatabas StandObjectData
        private readonly List<TreatmentUnitExternalDataEntity> _resultTreatmentUnitExternalData = new List<TreatmentUnitExternalDataEntity>(); //Visningsdatabas TreatmentUnitExternalData
        private readonly List<ControlCategoryEntity> _resultControlCategories = new List<ControlCategoryEntity>(); //Visningsdatabas ControlCategory
        private readonly List<ForestDomainEntity> _resultForestDomains = new List<ForestDomainEntity>(); //Visningsdatabas ResultForestDomainTemplate
        private readonly List<UserResultDefinitionsEntity> _resultUserDefinitions = new List<UserResultDefinitionsEntity>(); //Visningsdatabas ResultUserDefinitions
        private readonly List<ResultParameterEntity> _resultParameters = new List<ResultParameterEntity>(); //Visningsdatabas ResultParameter
        private readonly List<UserMortalityDefinitionEntity> _mortalityDiameterClasses = new List<UserMortalityDefinitionEntity>();
        private readonly List<MortalitySpeciesEntity> _mortalityDiameterSpecies = new List<MortalitySpeciesEntity>();
        private readonly List<SimulationTreatmentEntity> _simulationTreatments = new List<SimulationTreatmentEntity>(); //Visningsdatabas SimulationTreatment
        private readonly List<HabitatSimulationEntity> _habitatSimulation = new List<HabitatSimulationEntity>(); //Visningsdatabas HabitatSimulation
        private readonly List<HabitatSimulationModelEntity> _habitatSimulationModel = new List<HabitatSimulationModelEntity>(); //Visningsdatabas HabitatSimulationModel
        private readonly List<HabitatSimulationResult> _habitatSimulationResult = new List<HabitatSimulationResult>(); //HabitatSimulationResult
        /// <summary>
        /// One aggregate per period of every buffered treatment program. Its count drives the
        /// partial-save threshold in SaveTreatmentProgram.
        /// </summary>
        private readonly List<ResultAggregate> _results = new List<ResultAggregate>();
        /// <summary>
        /// Last alternative number handed out per treatment unit. The first program for a unit gets
        /// 1. Only the constructors for new runs create this map, and SaveTreatmentProgram refuses
        /// loaded simulations before touching it.
        /// </summary>
        private readonly Dictionary<Guid, int> _alternativeNumbers;
        /// <summary>
        /// Rows for best programs. SavePartial passes null for this table, so these rows stay
        /// buffered until Save writes them in one go.
        /// </summary>
        private readonly List<OptimizationResultEntity> _optimizationTable = new List<OptimizationResultEntity>();

        private readonly object _resultsLock = new object();
        private readonly Guid _simulationGuid;
        private readonly SimulationType _simulationType;
        private readonly List<Type> _resultTypes;
        /// <summary>
        /// Flat set of database column names, with one entry per species for species-collection
        /// properties. mapResultColumns filters columns against it.
        /// </summary>
        private ISet<string> _selectedProperties; //Join with TreatmentTypeNames and IncludeAfter, filling ResultTypes

        /// <summary>
        /// Set only in constructors, so loaded and new runs keep the years they were created with.
        /// </summary>
        private readonly int _referenceYear;
        private readonly int _startYear;
        private int _resultsCount;
        private int _planningPeriods;
        private decimal _discountRate;
        private bool _periodMidth;
        private int _randomSeed;
        private int _assignmentRandomSeed;
        private double _bestProgramsNpvSum;
        /// <summary>
        /// True for simulations loaded from the database and after a successful Save. While true,
        /// new treatment programs are rejected, while result types and properties may be added from
        /// the database.
        /// </summary>
        private bool _saved;

        /// <summary>
        /// Jagged arrays indexed [result type][property], aligned with _resultProperties so that
        /// mapper i writes property i. Before/after mappers serve state results, and the treatment
        /// mapper serves treatment results.
        /// </summary>
        private ColumnMapper[][] _beforeColumnMapper; //TreatmentResultDataTable column mapping
        private ColumnMapper[][] _treatmentColumnMapper; //TreatmentResultDataTable column mapping
        private ColumnMapper[][] _afterColumnMapper; //TreatmentResultDataTable column mapping
        private PropertyInfo[][] _resultProperties; //TreatmentResultDataTable column mapping

        private string _reportData;
        /// <summary>
        /// Cached on first read of TreatmentUnitCount. Later database changes are not reflected.
        /// </summary>
        private int? _treatmentUnitCountFromDb;

        private string _description;
        private Guid _projectGuid;
        private string _areaDescription;
        private string _projectDescription;
        private string _projectName;
        private DateTime _simulationDate;
        private int _simulationNo;
        private AnalysisArea _analysisArea;
        /// <summary>
        /// Lazy caches for GetLastPeriod, GetLastAlternative and GetLastRowNo. Each is queried once
        /// and then reused.
        /// </summary>
        private int? _lastPeriod;
        private int? _lastAlternative;
        private int? _lastRowNo;

        private Guid? _optimizationGuid;
        private string _optimizationName;
        private Dictionary<int, string> _forestDomains;

        #endregion


        #region Constructors
        /// <summary>
        /// Rebuilds a simulation already stored in the result database. It is marked saved and its
        /// base rows are treated as written, so SaveSimulationReport may run but
        /// SaveTreatmentProgram throws. Column mappers are not built here.
        /// </summary>
        internal Simulation(SimulationManager simulationManager, Guid projectGuid, Guid simulationGuid, SimulationType simulationType, int simulationNo, DateTime simulationDate, string simulationDescription, string projectDescription, string areaDescription, int startYear, int referenceYear, int resultsCount, int planningPeriods, decimal discountRate, bool periodMidth, string reportData, int randomSeed = 0, int assignmentRandomSeed = 0)
        {
            if (simulationManager == null)
            {
                throw new ArgumentNullException("simulationManager");
            }

            _simulationManager = simulationManager;

            _saved = true;
            _firstPartialSave = false;

            _simulationGuid = simulationGuid;
            _simulationType = simulationType;
            _simulationNo = simulationNo;
            _simulationDate = simulationDate;
            _areaDescription = areaDescription;
            _projectGuid = projectGuid;
            _projectDescription = projectDescription;
            _projectName = _simulationManager.Project.Name;
            // A null or whitespace-only description becomes an empty string, so Description and
            // DisplayName never see null here.
            _description = (simulationDescription != null && simulationDescription.Trim().Length > 0) ?
                simulationDescription : "";

            _startYear = startYear;
            _referenceYear = referenceYear;
            _resultsCount = resultsCount;
            _planningPeriods = planningPeriods;

            // A stored planning-period count of 0 is replaced by the highest stored period plus
            // one. For example, results for periods 0 to 20 give 21 periods.
            if (_planningPeriods == 0)
            {
                int? getMaxPeriod = _simulationManager.ResultDb.DbInfo.UsingResultContext(context =>
                    context.Results.Where(res => res.SimulationGuid == _simulationGuid).Select(res => (int?)res.Period).Max()
                );
                if (getMaxPeriod.HasValue)
                {
                    _planningPeriods = getMaxPeriod.Value + 1;
                }
            }

            _discountRate = discountRate;
            _periodMidth = periodMidth;
            _reportData = reportData;
            _randomSeed = randomSeed;
            _assignmentRandomSeed = assignmentRandomSeed;
            _resultTypes = new List<Type>();
            _selectedProperties = new HashSet<string>();
        }
        
        /// <summary>
        /// Starts a new run from a user selection of properties per result type. The keys become
        /// the result types, and the property lists become the flat column-name set used to filter
        /// columns. The mapper arrays must be sized before initializeDatabase fills them.
        /// </summary>
        internal Simulation(SimulationManager simulationManager, SimulationType simulationType, Guid simulationGuid, int simulationNo, IDictionary<Type, IList<ResultProperty>> selectedProperties, int referenceYear, int startYear)
        {
            if (simulationManager == null)
            {
                throw new ArgumentNullException("simulationManager");
            }
            else if (simulationManager.Project == null)
            {
                throw new ArgumentOutOfRangeException("simulationManager", "Project can't be null");
            }
            else if (simulationGuid.Equals(Guid.Empty))
            {
                throw new ArgumentOutOfRangeException("simulationGuid", "SimulationGuid may not be null or empty");
            }

            _simulationManager = simulationManager;
            if (selectedProperties != null)
            {
                _resultTypes = selectedProperties.Keys.ToList();
                // Must run before initializeDatabase, because mapResultColumns filters on
                // _selectedProperties.
                parsePropertiesToStringList(selectedProperties);
            }
            else
            {
                _resultTypes = new List<Type>();
                _selectedProperties = new HashSet<string>();    
            }
            _beforeColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _treatmentColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _afterColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _resultProperties = new PropertyInfo[_resultTypes.Count][];

            _simulationGuid = simulationGuid;
            _simulationType = simulationType;
            _simulationNo = simulationNo;
            _description = "";
            _simulationDate = DateTime.Now;
            _alternativeNumbers = new Dictionary<Guid, int>();

            _startYear = startYear;
            _referenceYear = referenceYear;

            // Column mapping must precede initializeProject, and false here also asks the result
            // database to initialize itself.
            initializeDatabase(false);
            initializeProject();
        }

        /// <summary>
        /// Flattens the selection into database names. A property with no species gives one name. A
        /// property with species gives one name per species, through DbName(species), matching the
        /// per-species columns that mapResultColumns creates.
        /// </summary>
        private void parsePropertiesToStringList(IDictionary<Type, IList<ResultProperty>> selectedProperties)
        {
            _selectedProperties = new HashSet<string>();
            foreach (IList<ResultProperty> props in selectedProperties.Values)
            {
                foreach (ResultProperty prop in props)
                {
                    if (prop.Species == null || prop.Species.Count == 0) {
                        _selectedProperties.Add(prop.Property.DbName());
                    } else {
                        foreach (var species in prop.Species)
                        {
                            _selectedProperties.Add(prop.Property.DbName(species));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts a new run from a plain list of result types with an empty property selection.
        /// Like the dictionary-based constructor, it allocates all mapper arrays of its own.
        /// </summary>
        internal Simulation(SimulationManager simulationManager, SimulationType simulationType, Guid simulationGuid, int simulationNo,
            List<Type> resultTypes, int referenceYear, int startYear)
        {
            if (simulationManager == null)
            {
                throw new ArgumentNullException("simulationManager");
            }
            else if (simulationManager.Project == null)
            {
                throw new ArgumentOutOfRangeException("simulationManager", "Project can't be null");
            }
            else if (simulationGuid.Equals(Guid.Empty))
            {
                throw new ArgumentOutOfRangeException("simulationGuid", "SimulationGuid may not be null or empty");
            }

            _simulationManager = simulationManager;
            _resultTypes = resultTypes;
            _selectedProperties = new HashSet<string>();

            _beforeColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _treatmentColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _afterColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _resultProperties = new PropertyInfo[_resultTypes.Count][];

            _simulationGuid = simulationGuid;
            _simulationType = simulationType;
            _simulationNo = simulationNo;
            _description = "";
            _simulationDate = DateTime.Now;
            _alternativeNumbers = new Dictionary<Guid, int>();

            _startYear = startYear;
            _referenceYear = referenceYear;

            initializeDatabase(false);
            initializeProject();
        }

        //Used for GUI result selection
        private Simulation(SimulationManager simulationManager, IDictionary<Type, IList<ResultProperty>> selectedProperties)
        {
            if (simulationManager == null)
            {
                throw new ArgumentNullException("simulationManager");
            }
            else if (simulationManager.Project == null)
            {
                throw new ArgumentOutOfRangeException("simulationManager", "Project can't be null");
            }

            _simulationManager = simulationManager;
            _resultTypes = selectedProperties.Keys.ToList();
            _resultTypes = selectedProperties.Keys.ToList();
            parsePropertiesToStringList(selectedProperties);

            _beforeColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _treatmentColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _afterColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _resultProperties = new PropertyInfo[_resultTypes.Count][];

            _simulationDate = DateTime.Now;
            _alternativeNumbers = new Dictionary<Guid, int>();

            initializeDatabase(false);
        }
        #endregion

        [Browsable(false)]
        public SimulationManager SimulationManager => _simulationManager;

        #region Events
        public event CancelEventHandler ResultsSaved;

        public event CancelEventHandler ResultGenerated;

        public event EventHandler<ExceptionEventArgs> SaveCompleted;
        #endregion

        #region Methods

        /// <summary>
        /// Gets the <see cref="ResultProperty"/> instance defined for the specified table name
        /// and column name.
        /// </summary>
        /// <param name="tableName">The database table name.</param>
        /// <param name="columnName">The database column name.</param>
        /// <returns>A <see cref="ResultProperty"/> instance defined for the specified table name
        /// and column name.</returns>
        public ResultProperty GetResultProperty(string tableName, string columnName)
        {
            // Looks up the static map in two steps, first by table name and then by column name.
            // Either miss returns null, and so does any call made before some Simulation has
            // mapped its columns.
            Dictionary<string, ResultProperty> columnMapping = null;
            ColumnNamesToResultPropertyMapping.TryGetValue(tableName, out columnMapping);
            if (columnMapping == null)
            {
                return null;
            }

            ResultProperty property = null;
            columnMapping.TryGetValue(columnName, out property);
            return property;
        }

        #endregion

        #region ISimulation Members

        /// <summary>
        /// The ProjectGuid for the project that created this simulation.
        /// </summary>
        public Guid ProjectGuid
        {
            get { return _projectGuid; }
        }

        /// <summary>
        /// The description of the used forest area of this simulation.
        /// </summary>
        public string AreaDescription
        {
            get { return _areaDescription; }
        }

        /// <summary>
        /// The description of the project of this simulation.
        /// </summary>
        public string ProjectDescription
        {
            get { return _projectDescription; }
        }

        /// <summary>
        /// The name of the project of this simulation.
        /// </summary>
        public string ProjectName
        {
            get { return _projectName; }
        }

        /// <summary>
        /// The date this simulation was made.
        /// </summary>
        public DateTime SimulationDate
        {
            get { return _simulationDate; }
        }

        /// <summary>
        /// The unique identifier for this simulation.
        /// </summary>
        public Guid SimulationGuid
        {
            get { return _simulationGuid; }
        }

        /// <summary>
        /// The simulation number in the result database.
        /// </summary>
        [ReadOnly(true)]
        public int SimulationNo
        {
            // Notifies after assigning, so the bound list is reset with the new number already
            // in place.
            get { return _simulationNo; }
            internal set
            {
                _simulationNo = value;
                notifySimulationChanged();
            }
        }

        /// <summary>
        /// Indicates the simulation type.
        /// </summary>
        public SimulationType SimulationType
        {
            get { return _simulationType; }
        }

        /// <summary>
        /// The reference year of the simulations.
        /// </summary>
        public int ReferenceYear
        {
            get { return _referenceYear; }
        }

        /// <summary>
        /// The start year.
        /// </summary>
        public int StartYear
        {
            get { return _startYear; }
        }

        /// <summary>
        /// The total NPV of the saved optimum programs.
        /// </summary>
        public double NPVSum
        {
            get { return _bestProgramsNpvSum; }
        }

        /// <summary>
        /// The number of planning periods in each treatment program.
        /// </summary>
        [ReadOnly(true)]
        public int NoOfPlanningPeriods
        {
            get { return _planningPeriods; }
            set { _planningPeriods = value; }
        }

        /// <summary>
        /// The number of results saved by this simulation.
        /// </summary>
        [ReadOnly(true)]
        public int ResultsCount
        {
            get
            { return _resultsCount; }
            set
            {
                // The setter and addToResultsCount share _resultsLock so that a direct set cannot
                // interleave with an increment.
                lock (_resultsLock)
                {
                    _resultsCount = value;
                }
            }
        }

        /// <summary>
        /// Gets the date this simulation was made.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public DateTime CreateDate
        {
            get { return this.SimulationDate; }
        }

        /// <summary>
        /// Small helper method that ensures what results has been added to the ResultsCount
        /// surrounds the operation with a lock.
        /// </summary>
        /// <param name="i">Number to add to the NoOfResults property.</param>
        private void addToResultsCount(int i)
        {
            lock (_resultsLock)
            {
                _resultsCount += i;
            }
        }

        /// <summary>
        /// The discount rate used in the simulation.
        /// </summary>
        [ReadOnly(true)]
        public decimal DiscountRate
        {
            get { return _discountRate; }
            set { _discountRate = value; }
        }

        /// <summary>
        /// Indicates whether the simulation used period mid point dating.
        /// </summary>
        [ReadOnly(true)]
        public bool PeriodMidPoint
        {
            get { return _periodMidth; }
            set { _periodMidth = value; }
        }

        /// <summary>
        /// The random seed used in this simulation.
        /// </summary>
        [ReadOnly(true)]
        public int RandomSeed
        {
            get { return _randomSeed; }
            set { _randomSeed = value; }
        }


        /// <summary>
        /// The assignment random seed used in this simulation.
        /// </summary>
        [ReadOnly(true)]
        public int AssignmentRandomSeed
        {
            get { return _assignmentRandomSeed; }
            set { _assignmentRandomSeed = value; }
        }

        /// <summary>
        /// List of interesting results, possibly not all of the ones saved! May be filtered in some subclasses.
        /// </summary>
        public ReadOnlyCollection<Type> ResultTypes
        {
            // Returns a copy, so callers cannot add or remove result types through this
            // collection.
            get { return new List<Type>(_resultTypes).AsReadOnly(); }
        }

        public ISet<string> SelectedProperties
        {
            get { return _selectedProperties; }
        }

        /// <summary>
        /// List of interesting results, possibly not all of the ones saved! May be filtered in some subclasses.
        /// </summary>
        public string ResultTypesString
        {
            // Uses each type's TreatmentUnitResultAttribute description, or the type name when the
            // attribute is missing, and sorts the entries alphabetically before joining them with
            // ", ".
            get
            {
                List<string> typeList = new List<string>();
                foreach (Type type in _resultTypes)
                {
                    TreatmentUnitResultAttribute att = (TreatmentUnitResultAttribute)Attribute.GetCustomAttribute(type, typeof(TreatmentUnitResultAttribute));
                    string val = (att == null) ? type.Name : att.Description;
                    typeList.Add(val);
                }

                typeList.Sort();
                return string.Join(", ", typeList);
            }
        }

        /// <summary>
        /// No of entries for the treatment units actually used in the simulation, 
        /// including all operations.
        /// </summary>
        public int TreatmentUnitCount
        {
            get
            {
                if (_treatmentUnitCountFromDb == null)
                {
                    _treatmentUnitCountFromDb = _simulationManager.ResultDb.GetNoOfTreatmentUnits(this);
                }
                // GetValueOrDefault turns a null count from the database into 0.
                return _treatmentUnitCountFromDb.GetValueOrDefault();
            }
        }

        public ISet<TreatmentManagement> ManagementSystems => _simulationManager.ResultDb.GetManagementSystems(this);

        public bool NativeToProject { get; set; }

        public IList<Guid> GetTreatmentUnitGuids()
        {
            return _simulationManager.ResultDb.GetTreatmentUnitGuids(this);
        }

        public IList<(Guid treatmentUnitGuid, string description)> GetTreatmentUnitInformation()
        {
            return _simulationManager.ResultDb.GetTreatmentUnitInformation(this);
        }

        public IList<(Guid treatmentUnitGuid, string description, object[] additionals)>
            GetTreatmentUnitSpecificData(params Func<TreatmentUnitResultEntity, object>[] additionals)
        {
            return _simulationManager.ResultDb.GetTreatmentUnitSpecificData(this, additionals);
        }

        public Dictionary<int, string> ForestDomains
        {
            get
            {
                // Fetched on first access and then cached for the lifetime of the instance.
                return _forestDomains ?? (_forestDomains = _simulationManager.ResultDb.GetForestDomains(this));
            }
        }
        /// <summary>
        /// Reads distinct (unit, alternative) pairs from this simulation's results and groups them
        /// by unit. Each list is sorted ascending, so a unit stored with alternatives 3, 1, 2 maps
        /// to [1, 2, 3]. Units without results do not appear.
        /// </summary>
        public Dictionary<Guid, List<int>> GetAlternatives()
        {
            using (var context = this._simulationManager.ResultDb.DbInfo.CreateResultContext())
            {

                var query = context.Results.Where(result => result.SimulationGuid == this._simulationGuid)
                    .Select(result => new { result.TreatmentUnitGuid, result.AlternativeNo }).Distinct().AsEnumerable()
                    .GroupBy(x => x.TreatmentUnitGuid)
                    .ToDictionary(g => g.Key, g => g.Select(y => y.AlternativeNo).OrderBy(z => z).ToList());
                return query;
            }

        }

        /// <summary>
        /// The first call queries the database, and later calls return the cached value even if
        /// results have changed since.
        /// </summary>
        public int GetLastPeriod()
        {
            if (_lastPeriod == null)
            {
                _lastPeriod = _simulationManager.ResultDb.GetLastPeriod(_simulationGuid);
            }
            return _lastPeriod.Value;
        }

        public int GetLastAlternative()
        {
            if (_lastAlternative == null)
            {
                _lastAlternative = _simulationManager.ResultDb.GetLastAlternative(_simulationGuid);
            }
            return _lastAlternative.Value;
        }


        public int GetLastRowNo()
        {
            if (_lastRowNo == null)
            {
                _lastRowNo = _simulationManager.ResultDb.GetLastRow(_simulationGuid);
            }
            return _lastRowNo.Value;
        }

        /// <summary>
        /// Gets the reader to use to read result data from the simulation.
        /// </summary>
        /// <returns>A <see cref="ResultReader"/> instance.</returns>
        public ResultReader GetResultReader()
        {
            return new SimulationReader(this);
        }

        /// <summary>
        /// A Monte Carlo child reads the rows stored under its parent aggregate's guid, and any
        /// other simulation reads its own.
        /// </summary>
        public List<TreatmentResultData> GetTreatmentResultData(Guid treatmentUnitGuid)
        {
            using (var targetContext = _simulationManager.ResultDb.DbInfo.CreateResultContext())
            {
                var viewRealSimulationGuid = ParentMonteCarloSimulationGuid ?? _simulationGuid;
                return targetContext.GetTreatmentResultData(viewRealSimulationGuid, treatmentUnitGuid);
            }
        }

        public IList<TreatmentUnitResultEntity> GetTreatmentUnitData()
        {
            return SimulationManager.ResultDb.LoadTreatmentUnits(this);
        }

        /// <summary>
        /// Sparar resultatet delvis, till resultdatabasen men utan de index som normalt skapas.
        /// </summary>
        public void SavePartial()
        {
            lock (dataLock)
            {
                try
                {
                    if (_saved)
                    {
                        return;
                    }

                    //Spara det delvis!
                    if (_firstPartialSave)
                    {
                        _simulationManager.ResultDb.SaveSimulationBase(this, _resultForestDomains, _resultUserDefinitions, _resultControlCategories, _resultParameters, _mortalityDiameterClasses, _mortalityDiameterSpecies);
                        _firstPartialSave = false;
                    }

                    // The optimization table is passed as null, so best-program rows stay buffered
                    // for Save.
                    _simulationManager.ResultDb.SaveSimulationData(this, _results, _resultTreatmentUnits, _resultSiteData,
                        _resultStandObjectData, _resultTreatmentUnitExternalData, null, _simulationTreatments);

                    _resultStandObjectData.Clear();
                }
                finally
                {
                    // Runs even when writing fails, so a failed batch is dropped rather than
                    // retried with the next one. Project-level buffers such as parameters and
                    // control categories are left for Save.
                    clearResultsDataset();

                    _resultTreatmentUnits.Clear();
                    _resultStandObjectData.Clear();
                    _resultSiteData.Clear();
                    _resultTreatmentUnitExternalData.Clear();
                    _simulationTreatments.Clear();
                }
            }
        }

        /// <summary>
        /// Gets a simulation deleter for the simulation.
        /// </summary>
        public SimulationDeleter GetDeleter()
        {
            // The deleter works against the target database of the project's ResultConfiguration,
            // and its deleted-optimizations event is forwarded to the SimulationManager.
            var deleter = new SimulationDeleter(
                ((ResultConfiguration)_simulationManager.Project.GetItem(typeof(ResultConfiguration))).TargetDb, this);
            deleter.DeletedOptimizations += _simulationManager.OnOptimizationsDeleted;
            return deleter;
        }

        /// <summary>
        /// May be called only once per instance. Best-program rows buffered before this call carry
        /// Guid.Empty as their optimization guid, and only later ones carry the new guid. Save
        /// writes the optimization header when a guid exists.
        /// </summary>
        public void CreateOptimization(string optimizationName)
        {
            if (_optimizationGuid != null)
            {
                throw new InvalidOperationException("Optimization already created");
            }
            _optimizationGuid = Guid.NewGuid();
            _optimizationName = optimizationName;
        }

        /// <summary>
        /// Requires a saved simulation, because the header and result rows refer to it in the
        /// database. The header is written first, each optimization result is then converted to an
        /// entity keyed by optimization and simulation, and listeners are told a result was added.
        /// </summary>
        public void SaveOptimization(IOptimization optimization)
        {
            if (!_saved)
            {
                throw new InvalidOperationException("Optimizations can't be saved for an unsaved simulation");
            }
            _simulationManager.ResultDb.SaveOptimization(this, optimization);

            List<OptimizationResultEntity> optimizationResults = new List<OptimizationResultEntity>();
            foreach (IOptimizationResult result in optimization.GetOptimizationResults())
            {
                optimizationResults.Add(new OptimizationResultEntity().FromDomain(result, optimization.Guid, _simulationGuid));
            }
            _simulationManager.ResultDb.SaveOptimizationResult(this, optimizationResults);
            _simulationManager.notifyResultChanged(ResultChangeType.ResultAdded, optimization.Guid);
        }

        public override string ToString()
        {
            return _simulationNo + " - " + _simulationDate.ToShortDateString();
        }

        public string FormattedName
        {
            get
            {
                // Example: simulation 5 with no description dated today gives "5 - " followed by
                // the short date, while a description replaces the date.
                return _simulationNo + " - " + (string.IsNullOrEmpty(Description) ? _simulationDate.ToShortDateString() : Description);
            }
        }

        /// <summary>
        /// Used when a simulation's result types are rebuilt from the database. Adding a type that
        /// is already present does nothing.
        /// </summary>
        internal void AddResultType(Type resultType)
        {
            if (!_saved)
            {
                throw new InvalidOperationException("Result types can only be added to simulations read from database");
            }

            if (!_resultTypes.Contains(resultType))
            {
                _resultTypes.Add(resultType);
            }
        }

        internal void AddPropertyFromDb(string propertyString)
        {
            if (!_saved)
            {
                throw new InvalidOperationException("Result Properties can only be added to simulations read from database");
            }
            
            _selectedProperties.Add(propertyString);
        }

        /// <summary>
        /// The constructed instance is discarded. The call exists for its side effects: the static
        /// column mapping and the result database initialization.
        /// </summary>
        public static void InitFullResultDatabase(SimulationManager simulationManager, IDictionary<Type, IList<ResultProperty>> selectedProperties)
        {
            // Used for instantiating an empty result database only
            Simulation sim = new Simulation(simulationManager, selectedProperties);
        }

        public void RemoveTreatmentUnit(Guid treatmentUnit)
        {
            _simulationManager.ResultDb.DeleteTreatmentUnitFromSimulation(_simulationGuid, treatmentUnit);
        }

        [Browsable(false)]
        public IList<ControlCategoryEntity> GetResultControlCategories()
        {
            return _simulationManager.ResultDb.LoadControlCategories(this);
        }

        

        #endregion

        #region Internal Methods
        
        internal void OnTreatmentProgramSaved(CancelEventArgs e)
        {
            ResultsSaved?.Invoke(this, e);
        }

        internal void OnResultsGenerated(CancelEventArgs e)
        {
            ResultGenerated?.Invoke(this, e);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Adds one control-category row per category, then, for each of its control tables,
        /// parameter rows for serializable properties whose declared type is object. Properties of
        /// any other type are skipped here.
        /// </summary>
        private void fillControlCategoryAndParameterTables(IEnumerable<IProjectItem> controlCategories)
        {
            foreach (ControlCategory cat in controlCategories)
            {
                ControlCategoryEntity entity = new ControlCategoryEntity()
                {
                    SimulationGuid = _simulationGuid,
                    ControlCategoryNo = cat.ControlCategoryNo,
                    ControlCategoryName = cat.Name,
                    TreatmentControlCategory = (cat.CategoryType == ControlCategoryType.ControlCategory)
                };
                _resultControlCategories.Add(entity);
                foreach (ControlTable ctyp in cat.ControlTables)
                {
                    foreach (PropertyInfo pInfo in ControlTableManager.GetSerializableProperties(ctyp.GetType(), true))
                    {
                        if (pInfo.PropertyType != typeof(object))
                        {
                            continue;
                        }
                        ResultParameterEntity rpe = new ResultParameterEntity()
                        {
                            SimulationGuid = _simulationGuid,
                            ControlCategoryNo = cat.ControlCategoryNo,
                            ControlTable = ctyp.GetType().Name,
                            Property = pInfo.Name,
                            ParameterValue = pInfo.GetValue(ctyp)?.ToString()
                        };
                        _resultParameters.Add(rpe);
                    }
                }
            }
        }

        private void fillForestDomainTable(IEnumerable<ForestDomain> forestDomains)
        {
            //ResultForestDomainTemplateId ForestDomainNo ForestDomainName 
            foreach (ForestDomain domains in forestDomains)
            {
                ForestDomainEntity entity = new ForestDomainEntity()
                {
                    SimulationGuid = _simulationGuid,
                    ForestDomainNo = domains.DomainNo,
                    ForestDomainName = domains.Name,
                    ForestDomainGuid = domains.Id
                };
                _resultForestDomains.Add(entity);
            }
        }

        private void fillUserResultDefinedTable(UserResultDefinition definition)
        {
            //SimulationGuid DefinitionNo Description 
            for (int i = 0; i < UserResultDefinition.NumberOfResults; i++)
            {
                UserResultDefinitionsEntity entity = new UserResultDefinitionsEntity()
                {
                    SimulationGuid = _simulationGuid,
                    DefinitionId = (i + 1),
                    Description = definition[i].Description
                };
                _resultUserDefinitions.Add(entity);
            }
        }

        /// <summary>
        /// Writes one diameter-class row per flattened container, then one species row per species
        /// or species group of each distinct definition. GetMortalityClasses rebuilds classes from
        /// these two tables with the same UseSpeciesGroups rule.
        /// </summary>
        private void fillMortalityTables(UserMortalityDefinition userMortalityDefinition) {
        
            IList<MortalityPerDiameterClassData.DataContainer> containers = MortalityPerDiameterClassData.ConstructFlatDefinitionList(userMortalityDefinition);

            var defCounter = new Dictionary<int, UserMortalityDataDefinition>();
        
            foreach (var container in containers) {

                UserMortalityDefinitionEntity entity = new UserMortalityDefinitionEntity() {
                    SimulationGuid = _simulationGuid,
                    RowNo = container.ClassIndex,
                    DefIndex = container.DefinitionIndex,
                    UseSpeciesGroups = userMortalityDefinition.UseSpeciesGroups,
                    MinDiameter = container.DiameterClass.Min,
                    MaxDiameter = container.DiameterClass.Max,
                
                };
                // Several classes can share a definition index, and the dictionary keeps a single
                // data definition per index (the last one seen), so species rows are written once
                // per definition.
                defCounter[container.DefinitionIndex] = container.DataDefinition;

                _mortalityDiameterClasses.Add(entity);
            
            }

            foreach (KeyValuePair<int, UserMortalityDataDefinition> kv in defCounter) {
                // The flag picks whether the species list comes from species groups or from
                // individual species, and the code stored in Species follows that choice.
                if (userMortalityDefinition.UseSpeciesGroups.Equals(true)) {
                    foreach (SpeciesEnumContainer container in kv.Value.SpeciesGroups) {
                        MortalitySpeciesEntity entity = new MortalitySpeciesEntity() {
                            SimulationGuid = _simulationGuid,
                            DefIndex = kv.Key,
                            Species = container.SpeciesGroupCode.ToInt()
                        };
                        _mortalityDiameterSpecies.Add(entity);
                    }
                }
                else {
                    foreach (SpeciesEnumContainer container in kv.Value.Species) {
                        MortalitySpeciesEntity entity = new MortalitySpeciesEntity() {
                            SimulationGuid = _simulationGuid,
                            DefIndex = kv.Key,
                            Species = container.SpeciesCode.ToInt()
                        };
                        _mortalityDiameterSpecies.Add(entity);
                    }
                }
            }
        }

    
        /// <summary>
        /// Result types carrying TreatmentUnitResultAttribute live in tables prefixed with RESULT_.
        /// For example, a type named StandData maps to RESULT_STANDDATA, and without the attribute
        /// to STANDDATA.
        /// </summary>
        public static string GetTableName(Type t)
        {
            TreatmentUnitResultAttribute attr = t.GetCustomAttribute<TreatmentUnitResultAttribute>();
            if (attr == null)
            {
                return t.Name.ToUpper();
            }
            return "RESULT_" + t.Name.ToUpper();
        }

        /// <summary>
        /// Builds name + "_" + species + "_Before", leaving out the parts that do not apply. Volume
        /// with no species and Before gives Volume_Before, while After or NotApplicable gives plain
        /// Volume.
        /// </summary>
        public string GetColumnName(PropertyInfo property, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType)
        {
            string columnName = property.Name;
            var prefix = string.Empty;

            if (treatmentUnitResultType == TreatmentUnitResultType.Before) {
                prefix = "_" + treatmentUnitResultType.ToString();
            }

            //A species column
            if (species != null) {
                prefix = "_" + species + prefix;
            }

            return columnName + prefix;
        }

        public static string GetColumnName(ResultProperty property)
        {
            return new SimulationReader().GetColumnName(property);
        }

        /// <summary>
        /// Builds an empty table shaped like a single-property query result. Treatment-unit results
        /// add ALTERNATIVENO, plus PERIOD unless the result is single, plus ROWNO when it has rows.
        /// </summary>
        public static DataTable GetEmptyDataTable(ResultProperty property)
        {
            DataTable resultTable = new DataTable();
            resultTable.Columns.Add("DESCRIPTION", typeof(string));
            resultTable.Columns.Add("TREATMENTUNITGUID", typeof(Guid));
            // These two are not part of the definition, but is defined in this manner for ease of use in the GUI
            if (property.TreatmentUnitResult != null)
            {
                resultTable.Columns.Add("ALTERNATIVENO", typeof(int));
                if (!property.SingleResult)
                {
                    resultTable.Columns.Add("PERIOD", typeof(int));
                }
                if (property.HasRows)
                {
                    resultTable.Columns.Add("ROWNO", typeof(int));
                }
            } 
            
            Type propType = property.Property.PropertyType;

            // Species collections are shown as a single summed double. Nullable types are
            // unwrapped and enums are stored as Int32, and any other generic type is rejected with
            // ArgumentException.
            Type tempType = propType == typeof(SpeciesCollection) ? typeof(double) : propType;
            if (tempType.IsGenericType)
            {
                if (tempType.GetGenericTypeDefinition() != typeof(Nullable<>))
                {
                    throw new ArgumentException("Unsupported type " + tempType.FullName + " for property " + propType.Name);
                }

                tempType = tempType.GetGenericArguments()[0];
            }
            if (tempType.IsEnum)
            {
                tempType = typeof(Int32);
            }
            resultTable.Columns.Add(GetColumnName(property), tempType);

            return resultTable;
        }

        /// <summary>
        /// Builds a query over one property for all given simulations, using the first simulation's
        /// reader and selection for column names. Properties that are not treatment-unit results
        /// are read from the SIMULATION side, and others from RESULT.
        /// </summary>
        public static SelectStatement GetSelectStatement(ICollection<Simulation> simulations, ResultProperty property, double? defaultValue)        {
            // Every simulation in the collection must have the same selected properties
            Simulation first = simulations.First();
            
            SimulationReader reader = new SimulationReader(first);
            SelectStatement select;
	        string resultTable;
	        if (property.TreatmentUnitResult == null) {
                // Result is not a TU result,
                select = getSelectStatementForNonResultProperty(simulations, property, out resultTable);
	        } else {
                select = getSelectStatementForResultProperty(simulations, property,reader, out resultTable);
	        }
        
            //If the result property is a speciesCollection, create the SUM-function 
	        var columnName = reader.GetColumnName(property);
	        // Species properties are selected as the sum of their per-species columns. Two columns
	        // A and B in table T give the item "name = ([T].[A] + [T].[B])". The sum expression
	        // then replaces columnName, so the default-value filter compares the sum.
	        if (property.Species?.Count >= 1) {
		        bool colAdded = false;
                var sumColumn = new StringBuilder();
                bool first2 = true;
		        var columNames = reader.GetColumnNames(property, first.SelectedProperties, new HashSet<Type> {typeof(StandObjectData)});
		        foreach (var speciesGroupName in columNames) {
			        colAdded = true;
                    if (first2) {
                        sumColumn.Append("(");
                        first2 = false;
                    } else {
                        sumColumn.Append(" + ");
                    }
			        sumColumn.Append($"[{resultTable}].[{speciesGroupName}]");
		        }
		        // When no species column is found, nothing is selected and columnName stays the
		        // bare, unqualified name for the filter below.
		        if (colAdded) {
                    sumColumn.Append(")");
			        //Don't add CSharpName prefix for these temporary columns
			        var fullInternalColumn = new StringBuilder();
			        fullInternalColumn.Append(columnName)
				        .Append(" = ");
			        fullInternalColumn.Append(sumColumn);
			        select.AddSelectItem(new StringSqlExpression(fullInternalColumn.ToString()));
					
			        columnName = sumColumn.ToString();
		        }
	        } else {
		        columnName = $"[{resultTable}].[{columnName}]";
		        select.AddSelectItem(new StringSqlExpression(columnName));
	        }
			
	        // Rows equal to the default value are filtered out only when the caller passes one and
	        // the property allows it. The value is formatted with a '.' separator, so 0.5 becomes
	        // "0.5" even under a culture that writes "0,5".
	        if ( defaultValue != null && property.DefaultValueAllowed) {
		        //Set filter on default value = empty
		        //Convert the number to string with US number format to ensure that the decimal separator is '.'
		        var enUsFormat = new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = "." };
		        select.AddSearchCondition(new StringSqlExpression("{0} <> {1}", columnName,  ((double)defaultValue).ToString(enUsFormat)));
	        }		

            return select;
        }

        /// <summary>
        /// Reads from SIMULATION joined to TREATMENTUNIT on the simulation guid, ordered by unit
        /// description. The property's own table is joined on unit and simulation guid, except when
        /// that table is already TREATMENTUNIT or SIMULATION.
        /// </summary>
        private static SelectStatement getSelectStatementForNonResultProperty(IEnumerable<Simulation> simulations, ResultProperty property, out string resultTable)
        {
	        resultTable = GetTableName(property.Property.DeclaringType);
	        SelectStatement select = new SelectStatement("SIMULATION"); 
	        //Add TreatmentUnitName
	        ISqlExpression tuName = new ColumnItem("TREATMENTUNIT", "DESCRIPTION");
	        ISqlExpression tuGuid = new ColumnItem("TREATMENTUNIT", "TREATMENTUNITGUID");
	        select.AddSelectItem(tuName);
	        select.AddSelectItem(tuGuid);

	        select.AddOrderByItem(tuName);

	        //Join the treatment unit table with the simulation table
	        JoinedTable tuJoined = new JoinedTable("TREATMENTUNIT", SqlJoinType.Inner, new StringSqlExpression("SIMULATION.SimulationGuid = TREATMENTUNIT.SimulationGuid"));
	        select.AddJoin(tuJoined);

	        //Do not add this join in cases where the add also adds a join to the TREATMENTUNIT table
	        //Add the other needed table
	        if (!_tableTypesToSkipJoin.Contains(property.Property.DeclaringType))
	        {
                var tableJoin = new StringSqlExpression("[{0}].[{2}] = [{1}].[{2}] AND [{0}].[{3}] = [{1}].[{3}]", resultTable, "TREATMENTUNIT", "TREATMENTUNITGUID", "SIMULATIONGUID");
		        select.AddJoin(new JoinedTable(resultTable, SqlJoinType.Inner, tableJoin));
	        }
                // Guids are quoted and comma-joined, so two simulations give 'g1','g2' inside the
                // IN list.
                var simGuids = string.Join(",", simulations.Select(simulation => $"'{simulation.Guid}'"));
                select.AddSearchCondition(new StringSqlExpression("SIMULATION.SimulationGuid IN ({0})", simGuids));

	        return select;
        }

	    
        /// <summary>
        /// Reads from RESULT and orders by unit description, then alternative, then (when present)
        /// period and row number. Single-result properties are restricted to period 0, matching
        /// saveResultTable, which stores them only for period 0.
        /// </summary>
        private static SelectStatement getSelectStatementForResultProperty(IEnumerable<Simulation> simulations, ResultProperty property, SimulationReader reader, out string resultTable)
        {
	        
	        resultTable = GetTableName(property.Property.DeclaringType);
					
	        SelectStatement select = new SelectStatement("RESULT"); 
	        //Add TreatmentUnitName
	        ISqlExpression tuName = new ColumnItem("TREATMENTUNIT", "DESCRIPTION");
	        ISqlExpression tuGuid = new ColumnItem("RESULT", "TREATMENTUNITGUID");
	        ISqlExpression altNo = new ColumnItem("RESULT", "ALTERNATIVENO");
	        select.AddSelectItem(tuName);
	        select.AddSelectItem(tuGuid);
	        select.AddSelectItem(altNo);

	        select.AddOrderByItem(tuName);
	        select.AddOrderByItem(altNo);
				
	        if (property.SingleResult)
	        {
		        //Limit to initial state
                select.AddSearchCondition(new StringSqlExpression("RESULT.Period = 0"));
	        }
	        else
	        {
		        ISqlExpression period = new ColumnItem("RESULT", "PERIOD");
		        select.AddSelectItem(period);
		        select.AddOrderByItem(period);

		        if (property.HasRows)
		        {
			        ISqlExpression rowNo = new ColumnItem(resultTable, "ROWNO");
			        select.AddSelectItem(rowNo);
			        select.AddOrderByItem(rowNo);
		        }
	        }

	        //Join the treatment unit table against the TU in the simulation
	        select.AddJoin(reader.TreatmentUnitJoin);

	        //Add the other needed table
            var joinExp = new StringSqlExpression("[{0}].[{2}] = [{1}].[{2}]", resultTable, reader.MainTable, reader.MainKeyColumn);
			        
	        select.AddJoin(new JoinedTable(resultTable, SqlJoinType.Inner, joinExp));
            var simGuids = string.Join(",", simulations.Select(simulation => $"'{simulation.Guid}'"));
	        select.AddSearchCondition(new StringSqlExpression("RESULT.SimulationGuid IN ({0})", simGuids));
	        
	        return select;
        }

        /// <summary>
        /// Buffers one program: assigns its alternative number, stores the treatment unit on the
        /// unit's first program, and adds its period results and treatments. Best programs also get
        /// an optimization row and add to the NPV sum. Only unsaved simulations accept programs.
        /// </summary>
        public void SaveTreatmentProgram(TreatmentProgram treatmentProgram)
        {
            if (_saved)
            {
                throw new InvalidOperationException("New treatment programs cannot be added to a saved simulation");
            }
           
            lock (dataLock)
            {
                bool tuAdded = false;

                // Retrieve alternative number
                Guid guid = treatmentProgram.TreatmentUnitGuid;
                int alternativeNumber;
                // A unit seen for the first time yields 0 from the failed lookup and is then
                // incremented, so its first program is alternative 1 and the next one 2.
                if (!_alternativeNumbers.TryGetValue(guid, out alternativeNumber))
                {
                    //TU is added to the dictionary as there are no stored alternatives for this unit in the simulation
                    _alternativeNumbers.Add(guid, alternativeNumber);
                    tuAdded = true;
                }
                alternativeNumber++;
                _alternativeNumbers[guid] = alternativeNumber;
                if (tuAdded)
                {
                    // The unit data is copied into buffers before FreeTreatmentUnit releases it,
                    // so this order must stay.
                    saveTreatmentUnit(treatmentProgram.TreatmentUnit, guid);
                    treatmentProgram.FreeTreatmentUnit();
                }
                saveResults(guid, alternativeNumber, treatmentProgram);
                saveSimulationTreatments(treatmentProgram, guid, alternativeNumber);
                if (treatmentProgram.BestProgram)
                {
                    var optimizationResult = new OptimizationResultEntity
                    {
                        OptimizationGuid = _optimizationGuid ?? Guid.Empty,
                        SimulationGuid = _simulationGuid,
                        TreatmentUnitGuid = treatmentProgram.TreatmentUnitGuid,
                        AlternativeNo = alternativeNumber,
                        Proportion = treatmentProgram.Proportion.ToFloat()
                    };
                    _optimizationTable.Add(optimizationResult);
                    // Area-weighted, so an NPV of 1000 on a unit of area 2.5 adds 2500.
                    _bestProgramsNpvSum += treatmentProgram.NetPresentValue * treatmentProgram.TreatmentUnitArea;
                }
                addToResultsCount(1);
            }
            // One aggregate is buffered per period. With 21-period programs, the 429th program
            // brings the count to 9009 and triggers a partial flush.
            if (_results.Count > 9000)
            {
                SavePartial();
            }
        }
        #endregion

        #region Database Handling Methods
        // Provides the  different tabletypes with their corresponding standard joins

        private static readonly ISet<Type> _tableTypesToSkipJoin = new HashSet<Type>
            { typeof(TreatmentUnit), typeof(Simulation) };

        /// <summary>
        /// skipInit true only rebuilds the column mapping and leaves the result database's own
        /// initialization alone, which the copy constructor relies on.
        /// </summary>
        private void initializeDatabase(bool skipInit)
        {
            mapResultColumns(_resultTypes, ref _beforeColumnMapper, ref _treatmentColumnMapper,
                ref _afterColumnMapper, ref _resultProperties, _selectedProperties);

            if (!skipInit)
            {
                _simulationManager.ResultDb.InitializeDatabase();
            }
        }

        /// <summary>
        /// Fills the area and project descriptions and buffers the project-level rows written by
        /// SaveSimulationBase. It requires an AnalysisArea item and an active ForestDomainTemplate
        /// in the project.
        /// </summary>
        private void initializeProject()
        {
            IProject project = _simulationManager.Project;
            AnalysisArea aa = (AnalysisArea)project.GetItem(typeof(AnalysisArea));
            _projectGuid = project.ProjectGuid;
            #region Prepearing AreaDescription
            StringBuilder sb = new StringBuilder();
            bool firstLine = true;
            foreach (Area area in aa.Areas)
            {
                if (!firstLine)
                {
                    sb.AppendLine();
                }
                else
                {
                    firstLine = false;
                }
                // Gives one line per area in the form "description (guid)", with no newline after
                // the last line.
                sb.AppendFormat("{0} ({1})", area.Description, area.AreaGuid);
            }
            _areaDescription = sb.ToString();
            #endregion

            #region Prepearing ProjectDescription
            sb = new StringBuilder();
            sb.AppendFormat("Project Name: {0}", project.Name);
            sb.AppendLine();
            foreach (ControlCategory controlCategory in project.GetItems(typeof(ControlCategory)))
            {
                firstLine = true;
                sb.AppendLine();
                sb.AppendFormat("ControlCategory Name: {0}", controlCategory.Name);
                sb.AppendLine();
                foreach (ControlTable ctyp in controlCategory.ControlTables)
                {
                    foreach (PropertyInfo pInfo in ControlTableManager.GetSerializableProperties(ctyp.GetType(), true))
                    {
                        // The reverse of the parameter-table filter: here object-typed properties
                        // are skipped and every other property is written as "  Type.Property:
                        // value".
                        if (pInfo.PropertyType == typeof(object))
                        {
                            continue;
                        }
                        if (!firstLine)
                        {
                            sb.AppendLine();
                        }
                        else
                        {
                            firstLine = false;
                        }
                        sb.AppendFormat("  {0}.{1}: {2}", pInfo.DeclaringType.Name, pInfo.Name,
                          pInfo.GetValue(ctyp)); // doesn't use PropertyConfiguration.WriteProperty (because it is not read anyway)!
                    }
                }
            }
            _projectDescription = sb.ToString();
            #endregion

            //Adding the projects name as a property because the user must be able to set it programatically
            _projectName = project.Name;
            
            //Control Category tables
            fillControlCategoryAndParameterTables(project.GetItems(typeof(ControlCategory)));

            //Fill ResultForestdomain
                        
            var forestDomainTemplate = (ForestDomainTemplate)project.FindItem(typeof(ForestDomainTemplate), "Active", true);
            fillForestDomainTable(forestDomainTemplate.ForestDomains);

            //Mortality diameter classes
            if (this._resultTypes.Contains(typeof(MortalityPerDiameterClassData))) {
                var deadWood = ControlCategory.GetDefault(project, ControlCategoryType.ControlCategory).GetControlTable<DeadWoodControlTable>();
                if (deadWood != null) {
                    fillMortalityTables(deadWood.UserMortalityDefinition);
                }
            }

            //ResultUserDefinitions
            UserResultDefinition userResultDefinition = project.GetItem<UserResultDefinition>();
            if (userResultDefinition != null)
            {
                fillUserResultDefinedTable(userResultDefinition);
            }
        }

        /// <summary>
        /// For each result type, picks the properties to store and builds one mapper per property
        /// and postfix. Every column is also registered in the static table/column lookup. The
        /// arrays passed by ref must already be sized to resultTypes.Count, and slot typeIndex of
        /// each is overwritten.
        /// </summary>
        private static void mapResultColumns(IList<System.Type> resultTypes, ref ColumnMapper[][] beforeColumnMapper,
            ref ColumnMapper[][] treatmentColumnMapper, ref ColumnMapper[][] afterColumnMapper, ref System.Reflection.PropertyInfo[][] resultProperties, ISet<string> selectedProperties = null)
        {

            // Loop through result types, create column mappers for the properties
            for (int typeIndex = 0; typeIndex < resultTypes.Count; typeIndex++)
            {
                // Get the result type
                System.Type resultType = resultTypes[typeIndex];

                // Get properties of type, and their corresponding treatment unit attribute
                TreatmentUnitResultAttribute resultAttribute = TreatmentUnitResultAttribute.GetAttribute(resultType);

                if (resultAttribute == null)
                {
                    throw new System.ArgumentException("Results can only be saved for types that have a TreatmentUnitResultAttribute set");
                }

                // Get result column name postfix for each kind of results
                string[] postfixTypes;

                // Treatment results get no postfix. State results get _Before, or both _Before and
                // _After when after-values are kept. postfixTypes[j] always pairs with mappers[j].
                if (!resultAttribute.TreatmentResult)
                {
                    if (!resultAttribute.IncludeAfterInAllApplications)
                    {
                        postfixTypes = new[] {
                            "_" + Teldevex.Heureka.DomainLayer.CommonForestModels.TreatmentUnitResultType.Before
                        };
                    }
                    else
                    {
                        // Result uses both before and after postfixes.
                        postfixTypes = new[] {
                            "_" + Teldevex.Heureka.DomainLayer.CommonForestModels.TreatmentUnitResultType.Before,
                            "_" + Teldevex.Heureka.DomainLayer.CommonForestModels.TreatmentUnitResultType.After
                        };
                    }
                }
                else
                {
                    // Treatment results doesn't use postfixes
                    postfixTypes = new[] {""};
                }

                // If two postfixes is used, both before- and after-results will be retrieved in the same call, i.e. mapped by the same column mapper.
                ColumnMapper[][][] mappers;

                if (resultAttribute.TreatmentResult)
                {
                    mappers = new[] { treatmentColumnMapper };
                }
                else if (resultAttribute.IncludeAfterInAllApplications)
                {
                    mappers = new[] { beforeColumnMapper, afterColumnMapper };
                }
                else
                {
                    mappers = new[] { beforeColumnMapper };
                }

                // Get indexable properties
                List<System.Reflection.PropertyInfo> columns = new List<System.Reflection.PropertyInfo>(
                    TreatmentUnitResultAttribute.GetBrowsableProperties(resultType));
                
                // Only include selected outputs
                if (selectedProperties != null)
                {
                    var keyProperties = TreatmentUnitResultAttribute.GetAdditionalKeyProperties(resultType);
                    // Walks backwards so that RemoveAt does not shift entries not yet visited.
                    // Additional key properties are always kept, and any other property is dropped
                    // unless its database name is selected.
                    for (int i = columns.Count - 1; i >= 0; i--)
                    {
                        PropertyInfo propertyInfo = columns[i];
                        if (!keyProperties.Contains(propertyInfo) && !selectedProperties.Contains(propertyInfo.DbName())
                            && !(propertyInfo.PropertyType == typeof(SpeciesCollection)
                                && SpeciesCollection.Keys.Cast<SpeciesGroupCode>().Any(s => selectedProperties.Contains(propertyInfo.DbName(s)))))
                        {
                            columns.RemoveAt(i);
                        }
                    }
                }

                // Soft-mandatory properties are appended even when unselected, so they are always
                // stored.
                foreach (PropertyInfo pInfo in getSoftMandatoryProperties(resultType))
                {
                    if (!columns.Contains(pInfo))
                    {
                        columns.Add(pInfo);
                    }
                }

                resultProperties[typeIndex] = columns.ToArray();

                // At this point, a column mapper for 'before'-postfixes is created, for postfix '_Before' or no postfix (if only one postfix (i.e. Before) is used).
                // However, dictionaries ("column names to result property map"-maps) for both before- and after'-postfix are created.
                foreach (ColumnMapper[][] mapper in mappers)
                {
                    // Each mapper row is sized to the final column list, keeping mapper i aligned
                    // with resultProperties[typeIndex][i].
                    mapper[typeIndex] = new ColumnMapper[resultProperties[typeIndex].Length];
                }

                for (int i = 0; i < resultProperties[typeIndex].Length; i++)
                {
                    PropertyInfo pInfo = resultProperties[typeIndex][i];

                    // postfixTypes is an array with one or two postfix possibilities (before/after)
                    // for all result types (#postfixTypes == #mappers)
                    for (var j = 0; j < postfixTypes.Length; j++) {
                        var isTreatmentResult = resultAttribute.TreatmentResult;

                        // Different TreatmentUnitResultTypes for after- and before-postfixes. Last postfix (postfixTypes.length - 1) is the after-postfix if two postfixes are used.
                        TreatmentUnitResultType tuResultType;
                        if (isTreatmentResult) {
                            tuResultType= TreatmentUnitResultType.Treatment;
                        } else if (j == 0) {
                            tuResultType = TreatmentUnitResultType.Before;
                        } else {
                            tuResultType = TreatmentUnitResultType.After;
                        }

                        if (pInfo.PropertyType == typeof(SpeciesCollection)) {
                            //There will have to be one database column per species collection entry
                            //That means that there will be one database column for each row in
                            //SpeciesGroupCode, with the column name [properyName]_[speciesPrefix],
                            //i.e. SITEINDEXNO_PIN
                            var mapper = new SpeciesColumnMapper();
                            mappers[j][typeIndex][i] = mapper;

                            // Only selected species get a column, named property_species_postfix.
                            // For example, Volume for species S in a before/after type yields
                            // Volume_S_Before and Volume_S_After through the two mappers.
                            foreach (SpeciesGroupCode speciesCode in SpeciesCollection.Keys) {
                                var propName = pInfo.DbName(speciesCode);
                                //Keep the property if selectedProperties are not set, or if the property is selected
                                if (selectedProperties == null || selectedProperties.Contains(propName)) {
                                    var columnName = pInfo.Name+"_"+speciesCode + postfixTypes[j];
                                    mapper[speciesCode] = columnName;
                                    mapResultProperty(GetTableName(resultType), columnName, pInfo, tuResultType, speciesCode);
                                }
                            }
                        } else {
                            // Non-species properties map to property + postfix, such as
                            // Volume_Before, or plain Volume for a treatment result.
                            var columnName = pInfo.Name+postfixTypes[j];
                            mappers[j][typeIndex][i] = new SimpleColumnMapper(columnName, pInfo.PropertyType);
                            mapResultProperty(GetTableName(resultType), columnName, pInfo, tuResultType);
                        }
                    }
                }
            }

            // For backwards compatibility with full result database reads
            DbObjectLegacyNameLookupContainer.LookupObject = new DbObjectLegacyNameLookup(ColumnNamesToResultPropertyMapping);
        }

        /// <summary>
        /// Selects properties carrying SoftMandatoryProperty from all public properties of the
        /// type, whether or not they are browsable.
        /// </summary>
        private static ISet<PropertyInfo> getSoftMandatoryProperties(Type type)
        {
            return new HashSet<PropertyInfo>(type.GetProperties().Where(p =>
                p.GetAttribute<SoftMandatoryProperty>() != null));
        }

        /// <summary>
        /// Registers one column under its table, creating the table's inner dictionary on first
        /// use. The species list has one entry for species columns and is empty otherwise.
        /// </summary>
        private static void mapResultProperty(string tableName, string columnName, PropertyInfo pInfo, TreatmentUnitResultType tuResultType, SpeciesGroupCode? speciesGroupCode = null)
        {
            List<SpeciesGroupCode> speciesGroupCodeList = new List<SpeciesGroupCode>();
            if (speciesGroupCode != null)
            {
                speciesGroupCodeList.Add((SpeciesGroupCode)speciesGroupCode);
            }

            ResultProperty resultProperty = new ResultProperty(pInfo, tuResultType, speciesGroupCodeList);

            Dictionary<string, ResultProperty> columnMapping = null;
            ColumnNamesToResultPropertyMapping.TryGetValue(tableName, out columnMapping);
            if (columnMapping == null)
            {
                columnMapping = new Dictionary<string, ResultProperty>();
                ColumnNamesToResultPropertyMapping.Add(tableName, columnMapping);
            }
            columnMapping[columnName] = resultProperty;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Notifies the SimulationManager that this simulation must me changed.
        /// </summary>
        private void notifySimulationChanged()
        {
            if (_simulationManager != null)
            {
                int listIndex = _simulationManager.Simulations.IndexOf(this);
                if (listIndex >= 0)
                {
                    _simulationManager.Simulations.ResetItem(listIndex);
                }
            }
        }
        /// <summary>
        /// Creates one aggregate per period result, with a fresh id from the manager's counter. The
        /// period number is the result's position in the program, so Results[0] is period 0. Each
        /// selected result type then adds its rows.
        /// </summary>
        private void saveResults(Guid treatmentUnitGuid, int alternativeNumber, TreatmentProgram treatmentProgram)
        {
            // Must run first, so that treatment data carries its recomputed management system
            // before being copied into the aggregates.
            fixTreatmentDataManagementSystem(treatmentProgram);
            for (int r = 0; r < treatmentProgram.Results.Count; r++)
            {
                long resId = _simulationManager.GetNextResultId();
                Result result = treatmentProgram.Results[r];
                // Setup base info
                ResultAggregate resultAggregate = new ResultAggregate(new ResultEntity()
                {
                    ResultGuid = resId,
                    SimulationGuid = _simulationGuid,
                    TreatmentUnitGuid = treatmentUnitGuid,
                    Period = r,
                    AlternativeNo = alternativeNumber,
                    Generation = result.Generation,
                    TreatmentSystem = treatmentProgram.TreatmentSystem.ToInt(),
                    PeriodYear = result.Year.ToFloat()
                });

                // Loop through result tables
                for (int resultTypeNo = 0; resultTypeNo < _resultTypes.Count; resultTypeNo++)
                {
                    saveResultTable(resultTypeNo, result, resultAggregate);
                }           

                _results.Add(resultAggregate);
            }
        }

        private void saveResultTable(int resultTypeNo, Result periodResult, ResultAggregate resultAggregate) {

            Type resultType = _resultTypes[resultTypeNo];

            PropertyInfo[] columns = _resultProperties[resultTypeNo];

            TreatmentUnitResultAttribute resultAttribute = TreatmentUnitResultAttribute.GetAttribute(resultType);
            
            // Single-result types are stored only for period 0, so later periods skip them.
            if (resultAttribute.SingleResult && periodResult.Period > 0)
            {
                return;
            }

            try
            {
                if (resultAttribute.TreatmentResult)
                {
                    var treatments = periodResult.Treatment(resultType);
                    var mappers = _treatmentColumnMapper[resultTypeNo];
                    foreach (var treatmentData in treatments) {
                        //Kolla om resultatet ska sparas
                        var saveable = treatmentData as IEmptyResult;
                        // Treatment data implementing IEmptyResult can decline storage, while any
                        // other data is always stored.
                        if (saveable == null || saveable.SaveResult()) {
                            int? rowNo = null;
                                if (resultAttribute.MultipleResultRows || resultAttribute.ClassDistributedResultRows) {
                                //Fråga egenskapen efter sitt värde
                                var rowNoProperty = resultType.GetProperty("RowNo");
                                // A row number is read from a RowNo property only for multi-row or
                                // class-distributed types, and a type without that property gives
                                // null.
                                rowNo = (int?)rowNoProperty?.GetValue(treatmentData, null);
                            }

                            resultAggregate.InsertTableData(resultType, treatmentData, mappers, columns, rowNo);
                        }
                    }
                }
                else
                {
                    var before = periodResult.Before(resultType);
                    var beforeMappers = _beforeColumnMapper[resultTypeNo];

                    object[] after = null;
                    ColumnMapper[] afterMappers = null;
                    if (resultAttribute.IncludeAfterInAllApplications)
                    {
                        after = periodResult.After(resultType);
                        afterMappers = _afterColumnMapper[resultTypeNo];
                    }

                    int beforeIndex = 0;
                    foreach (object beforeData in before)
                    {
                        // Before and after arrays are index-aligned, so the n-th after entry
                        // belongs to the n-th before entry. A null after entry adds no after row.
                        object afterData = resultAttribute.IncludeAfterInAllApplications ? after[beforeIndex++] : null;
                        resultAggregate.InsertTableData(resultType, beforeData, beforeMappers, columns);
                        if (afterData != null)
                        {
                            resultAggregate.InsertTableData(resultType, afterData, afterMappers, columns);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception, wrapped with the failing
                // result type's name.
                throw new HeurekaModelErrorException($"Failed to save data for type {resultType.Name}" +
                    $", no of results for type now: {_results.Count}" +
                    $", no of results for type at method start: {columns.Length}", e);
            }
        }

        /// <summary>
        /// Holds an inclusive range of indexes into the program's flat treatment-data list,
        /// together with the system assigned to that range.
        /// </summary>
        private class GenerationData
        {
            public int GenerationStart;
            public int GenerationEnd;
            public TreatmentManagement ManagementSystem;
        }

        /// <summary>
        /// Splits the program's treatment data, taken in period order, into generations and labels
        /// each one. A generation with any Selection becomes Continuous. Otherwise a Continuous or
        /// CCF program keeps its own system, any other treatment gives EvenAged, and only
        /// NoTreatment gives Unmanaged.
        /// </summary>
        private void fixTreatmentDataManagementSystem(TreatmentProgram treatmentProgram)
        {
            IList<GenerationData> generations = new List<GenerationData>();
            IList<TreatmentData> treatmentDatas = new List<TreatmentData>();
            var currentTreatmentDataStart = 0;
            var anyTreatments = false;
            var anySelection = false;

            //Locally defined method that adds the current generation to the _generations list 
            void endGeneration()
            {
                var managemenSystem = TreatmentManagement.Unmanaged;

                //If there are any Selections, let the whole generations be Continuous
                if (anySelection)
                {
                    managemenSystem = TreatmentManagement.Continuous;
                }
                //If there are no selections:
                else if (treatmentProgram.TreatmentSystem == TreatmentManagement.Continuous
                    || treatmentProgram.TreatmentSystem == TreatmentManagement.Continuous ||
                    treatmentProgram.TreatmentSystem == TreatmentManagement.Continuous ||
                    treatmentProgram.TreatmentSystem == TreatmentManagement.Continuous)
                {
                    managemenSystem = treatmentProgram.TreatmentSystem;
                }
                else if (anyTreatments)
                {
                    managemenSystem = TreatmentManagement.EvenAged;
                }

                generations.Add(new GenerationData()
                {
                    GenerationStart = currentTreatmentDataStart,
                    GenerationEnd = treatmentDatas.Count - 1,
                    ManagementSystem = managemenSystem
                });
                // Resets the start index and the two flags so that the next generation is judged
                // only on its own treatments.
                currentTreatmentDataStart = treatmentDatas.Count;
                anyTreatments = false;
                anySelection = false;
            }

            foreach (Result result in treatmentProgram.Results)
            {
                foreach (TreatmentData treatmentData in result.Treatment<TreatmentData>())
                {
                    treatmentDatas.Add(treatmentData);

                    if (treatmentData.Treatment.HasFlag(TreatmentType.Selection))
                    {
                        anySelection = true;
                    }
                    else if (treatmentData.Treatment != TreatmentType.None)
                    {
                        anyTreatments = true;
                    }

                    //If the treatment type is 'clear cut' or 'reservation', always end the current generation here
                    if (((int)treatmentData.Treatment & 0x4008) > 0)
                    {
                        endGeneration();
                    }
                }
            }

            //Add generation information for the last treatment data
            if (treatmentDatas.Count > currentTreatmentDataStart)
            {
                endGeneration();
            }

            //Apply the calculated generation systems to the treatment data
            foreach (GenerationData generation in generations)
            {
                for (int i = generation.GenerationStart; i <= generation.GenerationEnd; i++)
                {
                    treatmentDatas[i].ManagementSystem = generation.ManagementSystem;
                }
            }
        }

        /// <summary>
        /// Adds one row per treatment event, each with a new random guid and keyed by unit and
        /// alternative, so the same unit's alternatives keep separate histories.
        /// </summary>
        private void saveSimulationTreatments(TreatmentProgram treatmentProgram, Guid treatmentUnitGuid, int alternativeNo)
        {
            foreach (TreatmentInfo treatment in treatmentProgram.Treatments)
            {
                SimulationTreatmentEntity newEntity = new SimulationTreatmentEntity()
                {
                    TreatmentGuid = Guid.NewGuid(),
                    SimulationGuid = SimulationGuid,
                    TreatmentUnitGuid = treatmentUnitGuid,
                    AlternativeNo = alternativeNo,
                    Period = treatment.Period,
                    Year = treatment.Year.ToFloat(),
                    Treatment = treatment.Treatment.ToInt(),
                    ThinningIntensity = treatment.ThinningIntensity.ToNullableFloat(),
                    RegenerationSpecies = treatment.RegenerationSpecies.ToInt(),
                    Enforced = treatment.EnforcedThinning
                };
                _simulationTreatments.Add(newEntity);
            }
        }

        /// <summary>
        /// Runs once per unit, on its first alternative. Site data is always buffered, while
        /// stand-object rows are added only when present with a non-empty guid and external data
        /// only when present.
        /// </summary>
        private void saveTreatmentUnit(TreatmentUnit treatmentUnit, Guid tUnitGuid)
        {
            TreatmentUnitResultEntity result = new TreatmentUnitResultEntity().FromDomain(treatmentUnit, _simulationGuid);
            _resultTreatmentUnits.Add(result);
            
            if (treatmentUnit.StandObjectData != null && !treatmentUnit.StandObjectData.Guid.Equals(Guid.Empty))
            {
                StandObjectResultEntity entity = new StandObjectResultEntity().FromDomain(treatmentUnit.StandObjectData, _simulationGuid, tUnitGuid);
                _resultStandObjectData.Add(entity);
            }
            SiteDataResultEntity sdEntity = new SiteDataResultEntity().FromDomain(treatmentUnit.SiteData, _simulationGuid, tUnitGuid);
            _resultSiteData.Add(sdEntity);

            TreatmentUnitExternalData data = treatmentUnit.TreatmentUnitExternalData;

            if (data != null)
            {
                TreatmentUnitExternalDataEntity dataEntity = new TreatmentUnitExternalDataEntity().FromDomain(data, _simulationGuid, treatmentUnit.TreatmentUnitGuid);
                _resultTreatmentUnitExternalData.Add(dataEntity);
            }
        }

          #endregion


        #region Persistence Methods

        private void clearResultsDataset()
        {
            _results.Clear();
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        #region IResultHeader Members

        public DBInfo TargetDatabase
        {
            get { return this._simulationManager.ResultDb.DbInfo; }
        }

        public DBInfo ForestDatabase
        {
            get { return this._simulationManager.ForestDb.DBInfo; }
        }

        #endregion

        

        #region INamed Members

        public string Description
        {
            get { return _description; }
            // Notifies only on an actual change, so repeated assignment of the same text does not
            // reset the list row.
            set
            {
                if (_description != value)
                {
                    _description = value;
                    notifySimulationChanged();
                }
            }
        }

        /// <summary>
        /// Writes the new description to the database only for saved simulations, and unsaved ones
        /// keep it in memory. The list row is reset either way.
        /// </summary>
        public void ChangeDescription(string desc)
        {
            if (_saved)
            {
                this._simulationManager.ResultDb.UpdateSimulationDescription(this, desc);
            }
            _description = desc;
            this.notifySimulationChanged();
        }
        #endregion


        #region ISimulation Members

        public MonteCarloType MonteCarloType { get; set; }

        public int MonteCarloIndex { get; set; }

        /// <summary>
        /// Indicating what monte carlo aggregate simulation this simulation belongs to. Null
        /// if this isn't a monte carlo simulation.
        /// </summary>
        public Guid? ParentMonteCarloSimulationGuid { get; set; }

        #endregion

        #region ISimulation Members

        [Browsable(false)]
        public Guid Guid
        {
            get { return _simulationGuid; }
        }

        public string DisplayName
        {
            get
            {
                // Monte Carlo children divide their number by 10000 for display, so child number
                // 30002 is shown as 3.
                return (this.Description.Length > 0 ? this.Description : "Simulation") + " (" +
                    (this.SimulationNo / (this.MonteCarloType == MonteCarloType.MonteCarloChild ? 10000 : 1)).ToString() + ") " +
                    this.SimulationDate.ToShortDateString() + " " +
                    this.SimulationDate.ToShortTimeString();
            }
        }

        [Browsable(false)]
        public string ReportData
        {
            get
            {
                return _reportData;
            }
        }

        /// <summary>
        /// Builds the report only while _reportData is null and an active project exists. When no
        /// project service is registered it stays null, and without an active project it becomes an
        /// empty string.
        /// </summary>
        private void generateReportData()
        {
            var projSrvc = BaseLayer.Services.Service<IProjectService>.Get();
            if (projSrvc != null)
            {
                var prj = projSrvc.ActiveProject;
                if (_reportData == null)
                {
                    _reportData = prj != null
                        ? _reportData =
                            SimulationReportWriter.GetReportData(this, prj)
                        : string.Empty;
                }
            }
        }

        #endregion

        #region ISimulation Members

        /// <summary>
        /// Both accessors are empty, so handlers added here are dropped and never called.
        /// </summary>
        public event ResultChangedEventHandler ResultChanged
        {
            // Hack to allow both ISimulation.ResultChanged and SimulationManager.ResultChanged even if this class
            // implements both interfaces
            add
            {
            }
            remove
            {
            }
        }

        public IList<IOptimization> GetOptimizations()
        {
            // The ShowAllResults application setting is passed through to the database query.
            bool idSet = AppSettingsManager.Settings<GeneralAppSettings>().ShowAllResults;
            return _simulationManager.ResultDb.GetOptimizations(this, idSet);
        }

        #endregion

        #region ISimulation Members


        public AnalysisArea AnalysisArea
        {
            // Built on first read from the forest database and then cached. Save clears the cache,
            // so the next read rebuilds it. Without a forest database, and with nothing assigned,
            // the result is null.
            get
            {
                // Avoids off (read from db) when property isn't read when simulation is created
                if (_analysisArea != null || ForestDatabase == null)
                {
                    return _analysisArea;
                }

                _analysisArea = new AnalysisArea { ForestDb = ForestDatabase };
                var fMgr = _analysisArea.GetForestManager();
                var treatmentUnitGuids = GetTreatmentUnitGuids();

                // Blocks the calling thread until the background lookup of areas for this
                // simulation's units completes.
                var sortedTreatmentUnits = System.Threading.Tasks.Task.Run(
                    () => fMgr.GetTreatmentUnits(treatmentUnitGuids, 1)).Result;
                
                var tuList = new List<Area>();
                foreach (var tuCollection in sortedTreatmentUnits)
                {
                    // Each area receives its units and every unit is selected, so the analysis
                    // area covers exactly the units this simulation stored.
                    var api = tuCollection.Key;
                    api.TreatmentUnits = tuCollection.Value;
                    tuList.Add(api);
                    foreach (var tu in tuCollection.Value)
                    {
                        api.SelectTreatmentUnit(tu.TreatmentUnitGuid);
                    }
                }
                _analysisArea.AddAreas(tuList);
                return _analysisArea;
            }
            set
            {
                _analysisArea = value;
            }
        }

        public void Delete()
        {
            GetDeleter().DoWork();
        }

        /// <summary>
        /// Finalizes an unsaved run: base rows on first write, an optional optimization header,
        /// then the remaining buffers including best-program rows. The instance is then marked
        /// saved and, unless it is a Monte Carlo child, listed and reported. SaveCompleted is
        /// raised on success and on failure alike.
        /// </summary>
        public void Save()
        {
            try
            {
                if (!_saved)
                {
                    //Save the base information about the Simulation, first time only
                    if (_firstPartialSave)
                    {
                        _simulationManager.ResultDb.SaveSimulationBase(this, _resultForestDomains, _resultUserDefinitions, _resultControlCategories, _resultParameters, _mortalityDiameterClasses, _mortalityDiameterSpecies);
                        _firstPartialSave = false;
                    }
                    if (_optimizationGuid != null)
                    {
                        _simulationManager.ResultDb.SaveOptimizationFromSimulation(this, _optimizationGuid.Value, _optimizationName);
                    }

                    //Save the result dataset            
                    _simulationManager.ResultDb.SaveSimulationData(this, _results, _resultTreatmentUnits, _resultSiteData,
                        _resultStandObjectData, _resultTreatmentUnitExternalData, _optimizationTable, _simulationTreatments);

                    _saved = true;

                    //Add the new simulation in the simulation-list of the simulationManager
                    if (MonteCarloType != MonteCarloType.MonteCarloChild)
                    {
                        // Events are muted while AllowNew is toggled, so only the Insert at
                        // position 0 raises a list change that bound views see.
                        _simulationManager.Simulations.RaiseListChangedEvents = false;
                        _simulationManager.Simulations.AllowNew = true;
                        _simulationManager.Simulations.RaiseListChangedEvents = true;
                        _simulationManager.Simulations.Insert(0, this);
                        _simulationManager.Simulations.RaiseListChangedEvents = false;
                        _simulationManager.Simulations.AllowNew = false;
                        _simulationManager.Simulations.RaiseListChangedEvents = true;
                        _simulationManager.notifyResultChanged(ResultChangeType.ResultAdded, Guid);

                        //We chose to generate a report here, but it could just as easily be
                        //moved to OnTreatmentProgramSaved as "reports" are also
                        //macros in v2.0. Making it the same way doesn't seem to be
                        //the best idea though (and it can't really be done because
                        //of the constructor.
                        SaveSimulationReport();
                    }
                }
                if (SaveCompleted != null)
                {
                    SaveCompleted(this, new ExceptionEventArgs());
                }
            }
            catch (Exception ex)
            {
                // With a SaveCompleted subscriber, the exception goes to the handler and is not
                // rethrown. Without one, it propagates to the caller.
                if (SaveCompleted != null)
                {
                    SaveCompleted(this, new ExceptionEventArgs(ex));
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Buffers are emptied even after a failure, and the cached analysis area is
                // dropped so that the next read reloads it.
                clearResultsDataset();

                _resultTreatmentUnits.Clear();
                _resultStandObjectData.Clear();
                _resultSiteData.Clear();
                _resultParameters.Clear();
                _resultControlCategories.Clear();
                _resultForestDomains.Clear();
                _simulationTreatments.Clear();
                _analysisArea = null;
            }
        }

        public void SaveSimulationReport()
        {
            // Nothing is written until the simulation's base row exists. Loaded simulations and
            // simulations that have saved at least once pass this check.
            if (_firstPartialSave)
            {
                return;
            }
            generateReportData();

            _simulationManager.ResultDb.UpdateSimulationReport(this, _reportData);
        }

        #endregion

        /// <summary>
        /// Rebuilds the mortality classes from the stored definition and species rows. A missing
        /// maximum diameter falls back to the minimum, so a class stored with minimum 10 and no
        /// maximum becomes 10 to 10. Each definition index needs at least one species row, or the
        /// dictionary lookup throws KeyNotFoundException.
        /// </summary>
        public IList<UserMortalityResultClass> GetMortalityClasses()
        {
            using (var context = _simulationManager.ResultDb.DbInfo.CreateResultContext())
            {
                var diameters = context.UserMortalitySpecies
                    .Where(e => e.SimulationGuid == this.SimulationGuid).AsEnumerable()
                    .GroupBy(e => e.DefIndex)
                    .ToDictionary(g => g.Key, g => g.Select(e => e.Species).ToList());
                
                var defs = context.UserMortalityDefinitions
                    .Where(e => e.SimulationGuid == this.SimulationGuid).ToList();
                
                
                var result = new List<UserMortalityResultClass>();
                foreach (var def in defs) {
                    int minDiameter = (int)def.MinDiameter.GetValueOrDefault();
                    int maxDiameter = (int)def.MaxDiameter.GetValueOrDefault(minDiameter);
                    int classIndex = def.RowNo;
                    int defIndex = def.DefIndex;

                    // The stored flag picks whether the species codes are read back as species
                    // groups or as individual species, mirroring fillMortalityTables.
                    if (def.UseSpeciesGroups.Equals(true))
                    {
                        var speciesList = diameters[def.DefIndex].Cast<SpeciesGroupCode>().ToList();
                        result.Add(new UserMortalityResultClass(
                            speciesList,
                            new MinMaxInt32(minDiameter, maxDiameter), classIndex));
                    }
                    else {
                        var speciesList = diameters[defIndex].Cast<SpeciesCode>().ToList();
                        result.Add(new UserMortalityResultClass(
                            speciesList,
                            new MinMaxInt32(minDiameter, maxDiameter), classIndex));
                    }
                }

                return result;
                
            }
        }

        /// <summary>
        /// Creates an unsaved copy under a new guid and number, keeping the source's years, rates,
        /// seeds, result types and selection. Title fields and the report start empty, and the
        /// analysis area object is shared rather than copied.
        /// </summary>
        public Simulation(Simulation sim, int newSimNo)
        {
            _simulationManager = sim._simulationManager;
            _projectGuid = sim._projectGuid;
            _simulationGuid = Guid.NewGuid();
            _simulationNo = newSimNo;
            _simulationDate = sim._simulationDate;
            _simulationType = sim._simulationType;

            // title fields starts blank for monte carlo result and conditioned field start initialization
            // don't clone these field (use same reference for each Simulation instance)
            _projectName = string.Empty;
            _description = string.Empty;
            _projectDescription = string.Empty;
            _areaDescription = string.Empty;
            _startYear = sim._startYear;
            _referenceYear = sim._referenceYear;
            _planningPeriods = sim._planningPeriods;
            _discountRate = sim._discountRate;
            _periodMidth = sim._periodMidth;
            _reportData = string.Empty;
            _randomSeed = sim._randomSeed;
            _assignmentRandomSeed = sim._assignmentRandomSeed;
            _analysisArea = sim._analysisArea;

            // Clone "easy" non child fields
            _resultTypes = CloneHelper.Clone(sim._resultTypes);
            _beforeColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _treatmentColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _afterColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _resultProperties = new PropertyInfo[_resultTypes.Count][];
            _selectedProperties = CloneHelper.Clone(sim._selectedProperties as HashSet<string>);
            
            _alternativeNumbers = new Dictionary<Guid, int>();

            // Passing true avoids a second database initialization, because the source
            // simulation's setup has already been done.
            initializeDatabase(true);
            initializeProject();
        }
    }
}
