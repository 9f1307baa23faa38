/*
 * Gathers, buffers and stores the results of a forest simulation run, and also acts as the
 * read-side handle for a simulation already held in the result database. A constructor for a new
 * run maps each selected result type's properties to column mappers and builds in-memory
 * DataTables that mirror the result schema. It then asks the result database to create matching
 * tables and fills project-level tables for control categories, parameters, forest domains,
 * mortality classes and user definitions. SaveTreatmentProgram appends rows for each treatment
 * program under a static lock and calls SavePartial once any result table holds more than 9000
 * rows; Save writes what remains, marks the simulation saved and inserts it into the manager's
 * list. Static dictionaries shared by all instances map properties and column names to result
 * properties, and static helpers build SQL select statements that query stored values across one
 * or more simulations.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.UserDefined;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.ValueModel;
using System.Diagnostics;
using Teldevex.Heureka.DomainLayer.UserMortality;
using System.ComponentModel.Design;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using log4net;
using System.Xml.Linq;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public class Simulation : ISimulation, IResultHeader
    {
        static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region static columndictionaries

        /// <summary>
        /// Set under _concLock by GetDatabaseStructure after setupStaticColumns has filled the four
        /// per-class column dictionaries, so they are built once per process rather than once per
        /// simulation.
        /// </summary>
        private static bool _columnDictionariesInitialized = false;
        private static object _concLock = new object();

        /// <summary>
        /// Maps each browsable TreatmentUnit property to the mapper that creates and fills its
        /// TREATMENTUNIT column; setupStaticColumns removes the TreatmentUnitGuid entry because
        /// that table already has the guid as a key column.
        /// </summary>
        private static readonly Dictionary<PropertyInfo, ColumnMapper> TreatmentUnitColumnDictionary =
            new Dictionary<PropertyInfo, ColumnMapper>();

        /// <summary>
        /// Same kind of map as TreatmentUnitColumnDictionary, for the SiteData properties written
        /// to the SITEDATA table by saveTreatmentUnit.
        /// </summary>
        private static readonly Dictionary<PropertyInfo, ColumnMapper> SiteDataColumnDictionary =
            new Dictionary<PropertyInfo, ColumnMapper>();

        /// <summary>
        /// Property-to-mapper map for StandObjectData, used when saveTreatmentUnit writes a
        /// STANDOBJECTDATA row for a unit with a non-empty stand object guid.
        /// </summary>
        private static readonly Dictionary<PropertyInfo, ColumnMapper> StandObjectDataColumnDictionary =
            new Dictionary<PropertyInfo, ColumnMapper>();

        /// <summary>
        /// Property-to-mapper map for TreatmentUnitExternalData;
        /// createTreatmentUnitExternalDataTable skips its TreatmentUnitGuid entry when it creates
        /// columns.
        /// </summary>
        private static readonly Dictionary<PropertyInfo, ColumnMapper> ExternalDataColumnDictionary =
            new Dictionary<PropertyInfo, ColumnMapper>();

        /// <summary>
        /// Two-level lookup from actual table name to column name to ResultProperty, filled by
        /// mapResultProperty while columns are mapped. A later mapping of the same table and column
        /// replaces the earlier entry and nothing is removed. mapResultColumns also hands the whole
        /// dictionary to the legacy name lookup, and GetResultProperty reads from it.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, ResultProperty>> ColumnNamesToResultPropertyMapping =
            new Dictionary<string, Dictionary<string, ResultProperty>>();
        #endregion

        /// <summary>
        /// Static, so SaveTreatmentProgram and SavePartial are serialized across every Simulation
        /// instance in the process, not just within one.
        /// </summary>
        private static readonly object dataLock = new object();

        /// <summary>
        /// Source of the project, the result and forest databases and the result ids; every
        /// constructor requires it to be non-null.
        /// </summary>
        private readonly SimulationManager _simulationManager;
        /// <summary>
        /// Holds, per treatment unit, the last alternative number handed out by
        /// SaveTreatmentProgram. The constructor for stored simulations does not create it, which
        /// is harmless there because _saved blocks SaveTreatmentProgram.
        /// </summary>
        private readonly Dictionary<Guid, int> _alternativeNumbers;
        /// <summary>
        /// Guards _resultsCount so the ResultsCount setter and addToResultsCount don't interleave
        /// their updates.
        /// </summary>
        private readonly object _resultsLock = new object();

        //Simulation properties that will be saved in database
        private readonly Guid _simulationGuid;
        private readonly SimulationType _simulationType;
        private readonly List<Type> _resultTypes;
        /// <summary>
        /// Database names (DbName) of the chosen properties. A species-filtered property
        /// contributes one species-specific name per species, and mapResultColumns uses the set to
        /// decide which columns get mapped.
        /// </summary>
        private ISet<string> _selectedProperties;
        private readonly int _referenceYear;
        private readonly int _startYear;
        /// <summary>
        /// For a new run, the number of treatment programs added so far (one per
        /// SaveTreatmentProgram call); for a stored simulation, the count passed to the
        /// constructor.
        /// </summary>
        private int _resultsCount;

        private int _planningPeriods;
        private decimal _discountRate;
        private bool _periodMidth;
        private int _randomSeed;
        private int _assignmentRandomSeed;

        /// <summary>
        /// Sum of NetPresentValue times TreatmentUnitArea over the programs flagged BestProgram,
        /// added up only while an optimization table exists (after CreateOptimization); exposed as
        /// NPVSum.
        /// </summary>
        private double _bestProgramsNpvSum;
        /// <summary>
        /// True until SaveSimulationBase has written the simulation's base rows. Whichever of
        /// SavePartial or Save runs first writes them and clears the flag, so they are written
        /// once; SaveSimulationReport does nothing while it is still true.
        /// </summary>
        private bool _firstPartialSave = true;

        //The results are accumulated by (SimulationGuid, TreatmentUnitGuid, Alternativno, Period, ResultDataType)
        private bool _saved;
        /// <summary>
        /// Mapper arrays are indexed [result type index][property index] in step with
        /// _resultProperties. Only the phases a type uses (treatment, before, or before and after)
        /// get an inner array; the others stay null.
        /// </summary>
        private ColumnMapper[][] _beforeColumnMapper;
        private ColumnMapper[][] _treatmentColumnMapper;
        private ColumnMapper[][] _afterColumnMapper;
        private PropertyInfo[][] _resultProperties;
        /// <summary>
        /// The staging DataTables that follow take their schemas from GetDatabaseStructure. Rows
        /// build up between saves and are cleared after each SavePartial or Save.
        /// </summary>
        private DataTable _resultTreatmentUnits;
        private DataTable _resultSiteData;
        private DataTable _resultStandObjectData;
        private DataTable _resultTreatmentUnitExternalData;
        private DataTable _resultControlCategories;
        private DataTable _resultForestDomains;
        private DataTable _resultUserDefinitions;
        private DataTable _resultParameters;
        private DataTable _mortalityDiameterClasses;
        private DataTable _mortalityDiameterSpecies;
        private DataTable _simulationTreatments;
        private DataTable _habitatSimulation;
        private DataTable _habitatSimulationModel;
        private DataTable _habitatSimulationResult;

        /// <summary>
        /// Report text for the simulation; generateReportData fills it only while it is null, so a
        /// value passed in by a constructor is kept.
        /// </summary>
        private string _reportData;

        /// <summary>
        /// Index 0 wraps the RESULT main table; index i + 1 wraps the table of _resultTypes[i].
        /// createResultsDataSet sets up this layout and saveResults relies on it.
        /// </summary>
        private ResultData[] _results;
        /// <summary>
        /// Cache for TreatmentUnitCount, filled on first read and not reset by RemoveTreatmentUnit.
        /// </summary>
        private int? _treatmentUnitCountFromDb;

        private string _description;
        private Guid _projectGuid;
        private string _areaDescription;
        private string _projectDescription;
        private string _projectName;
        private DateTime _simulationDate;
        private int _simulationNo;

        /// <summary>
        /// Built on first read of AnalysisArea from the forest database; Save sets it back to null.
        /// </summary>
        private AnalysisArea _analysisArea;

        /// <summary>
        /// These three caches are filled by the GetLast methods on first call and are not refreshed
        /// afterwards.
        /// </summary>
        private int? _lastPeriod = null;
        private int? _lastAlternative = null;
        private int? _lastRowNo = null;

        /// <summary>
        /// The optimization guid, name and table are set together by CreateOptimization. Save
        /// passes the table, which gains one row per BestProgram treatment program, to
        /// SaveSimulationData.
        /// </summary>
        private Guid? _optimizationGuid;
        private string _optimizationName;
        private DataTable _optimizationTable;

        /// <summary>
        /// Forest domain number-to-name map, loaded once by the ForestDomains getter.
        /// </summary>
        private Dictionary<int, string> _forestDomains;

        /// <summary>
        /// Raised by OnTreatmentProgramSaved with the caller's CancelEventArgs.
        /// </summary>
        public event CancelEventHandler ResultsSaved;
        /// <summary>
        /// Raised by OnResultsGenerated with the caller's CancelEventArgs.
        /// </summary>
        public event CancelEventHandler ResultGenerated;

        /// <summary>
        /// Raised by Save with an empty ExceptionEventArgs on success or one holding the exception
        /// on failure; when it has no handler, Save rethrows instead.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> SaveCompleted;

        /// <summary>
        /// Builds the in-memory handle for a simulation already stored in the result database. It
        /// marks the instance as saved, and clears the first-partial-save flag so
        /// SaveSimulationReport works. It creates no column mappers, staging tables or alternative
        /// numbers and touches no schema, so it can only read and update stored data, not take new
        /// treatment programs.
        /// </summary>
        internal Simulation(SimulationManager simulationManager, Guid projectGuid, Guid simulationGuid, SimulationType simulationType,
            int simulationNo, DateTime simulationDate, string simulationDescription,
            string projectDescription, string areaDescription,
            int startYear, int referenceYear, int resultsCount, int planningPeriods, decimal discountRate, bool periodMidth, string reportData, int randomSeed = 0, int assignmentRandomSeed = 0)
        {
            if (simulationManager == null) throw new ArgumentNullException("simulationManager");
            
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
            // Null or whitespace-only descriptions are stored as an empty string, so FormattedName
            // and DisplayName fall back to the date or "Simulation".
            if (simulationDescription != null && simulationDescription.Trim().Length > 0)
                _description = simulationDescription;
            else
                _description = "";

            _startYear = startYear;
            _referenceYear = referenceYear;
            _resultsCount = resultsCount;

            _planningPeriods = planningPeriods;

            // A stored planning period count of zero is derived from the results. If the highest
            // stored period is 10, periods run 0 to 10 and the count becomes 11. When the query
            // yields no int, for example DBNull for a simulation with no rows, the count stays 0.
            if ( _planningPeriods == 0)
            {
                ResultReader rr = this.GetResultReader();
                var dt = rr.GetDataTable("select max(period) from Result where SimulationGuid = '" + _simulationGuid + "'");
                if ( dt.Rows.Count > 0 && dt.Rows[0][0] is int )
                {
                    _planningPeriods = (int)dt.Rows[0][0] + 1;
                }
            }
            
            _discountRate = discountRate;
            _periodMidth = periodMidth;
            _reportData = reportData;
            _randomSeed = randomSeed;
            _assignmentRandomSeed = assignmentRandomSeed;

            // Both start empty; AddResultType and AddPropertyFromDB, which only accept saved
            // simulations, fill them while the simulation's metadata is read.
            _resultTypes = new List<Type>();
            _selectedProperties = new HashSet<string>();
        }

        /// <summary>
        /// Creates a new simulation that will take treatment programs, with an explicit property
        /// selection. The guid must be set before initializeProject because every project-table row
        /// carries it, and the mapper arrays must be sized before initializeDatabase fills them by
        /// index. initializeDatabase(false) also makes the result database create any missing
        /// tables and columns.
        /// </summary>
        internal Simulation(SimulationManager simulationManager, SimulationType simulationType, Guid simulationGuid,
            int simulationNo, IDictionary<Type, IList<ResultProperty>> selectedProperties, int referenceYear, int startYear)
        {
            if (simulationManager == null) throw new ArgumentNullException("simulationManager");
            if (simulationManager.Project == null) throw new ArgumentOutOfRangeException("simulationManager", "Project can't be null");
            if (simulationGuid.Equals(Guid.Empty)) throw new ArgumentOutOfRangeException("simulationGuid", "SimulationGuid may not be null or empty");
            
            _simulationManager = simulationManager;

            // With no selection, the type list is empty and the property set is empty but
            // non-null, so nothing is mapped beyond the RESULT main table.
            if (selectedProperties != null)
            {
                _resultTypes = new List<Type>(selectedProperties.Keys);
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

            initializeDatabase(false);
            initializeProject();
        }

        /// <summary>
        /// Flattens the selection into database names. A property with species Pine and Spruce adds
        /// DbName(Pine) and DbName(Spruce); a property with no species adds DbName(). The HashSet
        /// drops duplicates across types.
        /// </summary>
        private void parsePropertiesToStringList(
            IDictionary<Type, IList<ResultProperty>> selectedProperties)
        {
            _selectedProperties = new HashSet<string>();
            foreach (var props in selectedProperties.Values)
            {
                foreach (var property in props)
                {
                    if (property.Species == null || property.Species.Count == 0)
                    {
                        _selectedProperties.Add(property.Property.DbName());
                    }
                    else
                    {
                        foreach (var species in property.Species)
                        {
                            _selectedProperties.Add(property.Property.DbName(species));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new simulation for the given result types with an empty, non-null property
        /// set. mapResultColumns therefore keeps only each type's additional key properties and
        /// soft-mandatory properties, and maps no species columns. The caller's list instance is
        /// kept as _resultTypes, so later changes to it show up here.
        /// </summary>
        internal Simulation(SimulationManager simulationManager, SimulationType simulationType, Guid simulationGuid, int simulationNo, List<Type> resultTypes, int referenceYear, int startYear)
        {
            if (simulationManager == null) throw new ArgumentNullException("simulationManager");
            if (simulationManager.Project == null) throw new ArgumentOutOfRangeException("simulationManager", "Project can't be null");
            if (simulationGuid.Equals(Guid.Empty)) throw new ArgumentOutOfRangeException("simulationGuid", "SimulationGuid may not be null or empty");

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

        /// <summary>
        /// Used only by InitFullResultDatabase. It maps columns for the selected types and has the
        /// result database create the schema, but it sets no guid, type or number and skips
        /// initializeProject. selectedProperties must be non-null because its Keys are read
        /// directly.
        /// </summary>
        private Simulation(SimulationManager simulationManager, IDictionary<Type, IList<ResultProperty>> selectedProperties)
        {
            if (simulationManager == null) throw new ArgumentNullException("simulationManager");
            if (simulationManager.Project == null) throw new ArgumentOutOfRangeException("simulationManager", "Project can't be null");
            _simulationManager = simulationManager;
            _resultTypes = new List<Type>(selectedProperties.Keys);
            _resultTypes = new List<Type>(selectedProperties.Keys);
            parsePropertiesToStringList(selectedProperties);
            _beforeColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _treatmentColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _afterColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _resultProperties = new PropertyInfo[_resultTypes.Count][];
            _simulationDate = DateTime.Now;
            _alternativeNumbers = new Dictionary<Guid, int>();

            initializeDatabase(false);
        }

        /// <summary>
        /// Gets the simulation manager.
        /// </summary>
        /// <value>The simulation manager.</value>
        [Browsable(false)]
        public SimulationManager SimulationManager
        {
            get { return _simulationManager; }
        }

        /// <summary>
        /// Gets the result property.
        /// </summary>
        /// <param name="tableName">Name of the table (actial table name).</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns></returns>
        public ResultProperty GetResultProperty(string tableName, string columnName)
        {
            // Returns null when either the table or the column is unknown. Table names are the
            // actual database names, such as "RESULT_" plus an upper-cased type name, and keys are
            // matched with the default case-sensitive string comparison.
            Dictionary<string, ResultProperty> property;
            ColumnNamesToResultPropertyMapping.TryGetValue(tableName, out property);

            if (property == null) return null;

            ResultProperty resultProperty;
            property.TryGetValue(columnName, out resultProperty);

            return resultProperty;
        }

        public Guid ProjectGuid
        {
            get { return _projectGuid; }
        }

        public string AreaDescription
        {
            get { return _areaDescription; }
        }

        public string ProjectDescription
        {
            get { return _projectDescription; }
        }

        public string ProjectName
        {
            get { return _projectName; }
        }

        public DateTime SimulationDate
        {
            get { return _simulationDate; }
        }

        public Guid SimulationGuid
        {
            get { return _simulationGuid; }
        }

        [ReadOnly(true)]
        public int SimulationNo
        {
            get { return _simulationNo; }
            // The list is reset after the new number is stored.
            internal set { 
                // Changing the number refreshes the manager's bound list through
                // notifySimulationChanged.
                _simulationNo = value; 
                notifySimulationChanged();
            }
        }

        public SimulationType SimulationType { get { return _simulationType; } }

        public int ReferenceYear
        {
            get { return _referenceYear; }
        }

        public int StartYear
        {
            get { return _startYear; }
        }

        /// <summary>
        /// Only non-zero when CreateOptimization was called before best programs were added (see
        /// _bestProgramsNpvSum).
        /// </summary>
        public double NPVSum { get { return _bestProgramsNpvSum; } }

        [ReadOnly(true)]
        public int NoOfPlanningPeriods
        {
            get { return _planningPeriods; }
            set { _planningPeriods = value; }
        }

        [ReadOnly(true)]
        public int ResultsCount
        {
            get { return _resultsCount; }
            // Shares _resultsLock with addToResultsCount so a concurrent increment isn't lost.
            set { lock (_resultsLock) { _resultsCount = value;}}
        }

        [ReadOnly(true), Browsable(false)]
        public DateTime CreateDate
        {
            // Same value as SimulationDate, exposed under a second name.
            get { return this.SimulationDate; }
        }

        /// <summary>
        /// Called once per treatment program by SaveTreatmentProgram; the lock keeps the
        /// read-modify-write of the counter atomic.
        /// </summary>
        private void addToResultsCount(int i)
        {
            lock (_resultsLock)
            {
                _resultsCount += i;
            }
        }

        [ReadOnly(true)]
        public decimal DiscountRate
        {
            get { return _discountRate; }
            set { _discountRate = value; }
        }

        [ReadOnly(true)]
        public bool PeriodMidPoint
        {
            get { return _periodMidth; }
            set { _periodMidth = value; }
        }

        [ReadOnly(true)]
        public int RandomSeed
        {
            get { return _randomSeed; }
            set { _randomSeed = value; }
        }

        [ReadOnly(true)]
        public int AssignmentRandomSeed
        {
            get { return _assignmentRandomSeed; }
            set { _assignmentRandomSeed = value; }
        }

        public ReadOnlyCollection<Type> ResultTypes
        {
            // Returns a read-only copy, so callers cannot change the internal type list and later
            // additions don't show in an earlier result.
            get { return new List<Type>(_resultTypes).AsReadOnly(); }
        }

        public ISet<string> SelectedProperties
        {
            // Unlike ResultTypes, returns the live set; changes made by a caller affect later
            // column mapping for this instance.
            get { return _selectedProperties; }
        }

        public string ResultTypesString
        {
            // Uses the TreatmentUnitResultAttribute description, or the type name when the
            // attribute is missing, then sorts. Types described "Volume" and "Carbon" give
            // "Carbon, Volume".
            get 
            {
                List<string> resultNames = new List<string>();
                foreach (Type prop in _resultTypes)
                {
                    TreatmentUnitResultAttribute tuResultAttr =
                        (TreatmentUnitResultAttribute)Attribute.GetCustomAttribute(prop, typeof (TreatmentUnitResultAttribute));
                    string result = (tuResultAttr == null ? prop.Name : tuResultAttr.Description);
                    resultNames.Add(result);
                }
                resultNames.Sort();
                return string.Join(", ", resultNames);
            }
        }

        public int TreatmentUnitCount
        {
            get
            {
                // Queried once and cached; GetValueOrDefault gives 0 only if the database call
                // returned null.
                if (_treatmentUnitCountFromDb == null)
                {
                    _treatmentUnitCountFromDb = _simulationManager.ResultDb.GetNoOfTreatmentUnits(this);
                }
                return _treatmentUnitCountFromDb.GetValueOrDefault();
            }
        }

        public ISet<TreatmentManagement> ManagementSystems
        {
            get 
            { 
                // Not cached: each read runs a new query against the result database.
                return _simulationManager.ResultDb.GetManagementSystems(this);
            }
        }

        public bool NativeToProject { get; set; }

        /// <summary>
        /// Returns a list of Treatment unit guids for all treatment units with saved alternatives in the simulation.
        /// This list is not guaranteed to be sorted!
        /// </summary>
        /// <returns></returns>
        internal IEnumerable<Guid> GetTreatmentUnitGuids()
        {
            // Reads the guids straight from the result database on every call.
            return _simulationManager.ResultDb.GetTreatmentUnitGuids(this);
        }

        public Dictionary<int, string> ForestDomains
        {
            get
            {
                // Loaded from the result database on first read and kept for the life of the
                // instance.
                if (_forestDomains == null)
                    _forestDomains = _simulationManager.ResultDb.GetForestDomains(this);
                return _forestDomains;
            }
        }

        /// <summary>
        /// Returns a dictionary with all alternatives in the simulation. The first key in the dictionary is treatment unit guids.
        /// The value in the dictionary is a list of all alternative numbers available for that treatment unit.
        /// GetAlternatives().Keys will return the same guids as GetTreatmentUnitGuids()
        /// </summary>
        /// <returns></returns>
        public Dictionary<Guid, List<int>> GetAlternatives()
        {
            // Grouping below relies on the ORDER BY putting all rows of one treatment unit next to
            // each other; rows of a unit split apart would make retval.Add throw on a duplicate
            // key.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT DISTINCT TreatmentunitGuid, AlternativeNo")
            .AppendLine("FROM RESULT ")
            .AppendFormat("WHERE SimulationGuid = '{0}'", _simulationGuid).AppendLine()
            .Append("ORDER BY TreatmentunitGuid, AlternativeNo");
            
            DataTable result = _simulationManager.ResultDb.GetDataTable(sb.ToString());
            Dictionary<Guid, List<int>> retval = new Dictionary<Guid, List<int>>();

            // Guid.Empty works as the "no unit seen yet" marker, so the first real guid opens the
            // first list. Rows (A,1), (A,2), (B,1) give {A: [1, 2], B: [1]}.
            Guid lastSeenTreatmentUnitGuid = Guid.Empty;
            List<int> currentAlternativeNoList = new List<int>();

                foreach (DataRow row in result.Rows)
                {
                    Guid treatmentUnitGuid = (Guid)row[0];
                    int alternative = (int)row[1];

                    if (treatmentUnitGuid != lastSeenTreatmentUnitGuid)
                    {
                        lastSeenTreatmentUnitGuid = treatmentUnitGuid;
                        currentAlternativeNoList = new List<int>();
                        retval.Add(lastSeenTreatmentUnitGuid, currentAlternativeNoList);
                    }

                    currentAlternativeNoList.Add(alternative);
                }
            return retval;
        }

        public int GetLastPeriod()
        {
            // Cached after the first query, so results stored later in the same session are not
            // reflected.
            if (_lastPeriod == null)
            _lastPeriod = _simulationManager.ResultDb.GetLastPeriod(_simulationGuid);

            return _lastPeriod.Value;
        }

        public int GetLastAlternative()
        {
            if (_lastAlternative == null)
            _lastAlternative = _simulationManager.ResultDb.GetLastAlternative(_simulationGuid);

            return _lastAlternative.Value;
        }

        public int GetLastRowNo()
        {
            if (_lastRowNo == null)
            _lastRowNo = _simulationManager.ResultDb.GetLastRow(_simulationGuid);

            return _lastRowNo.Value;
        }

        /// <summary>
        /// Each call returns a fresh SimulationReader bound to this instance.
        /// </summary>
        public ResultReader GetResultReader()
        {
            return new SimulationReader(this);
        }

        /// <summary>
        /// Returns all treatments for a treatment unit
        /// </summary>
        /// <param name="treatmentUnitGuid">The freatment unit guid</param>
        /// <returns>a <see cref="DataTable"/></returns>
        public DataTable GetTreatments(Guid treatmentUnitGuid)
        {
            SelectStatement selectStatement = new SelectStatement("RESULT");
            selectStatement.AddSelectItem("RESULT.AlternativeNo");
            selectStatement.AddSelectItem("CONTROLCATEGORY.ControlCategoryName");
            selectStatement.AddSelectItem("RESULT.Period");
            selectStatement.AddSelectItem("RESULT_TREATMENTDATA.Treatment");
            selectStatement.AddSelectItem("RESULT_TREATMENTDATA.RowNo");

            selectStatement.AddJoin(new JoinedTable("RESULT_TREATMENTDATA", SqlJoinType.Inner, "RESULT.RESULTGUID = RESULT_TREATMENTDATA.RESULTGUID"));
            selectStatement.AddJoin(new JoinedTable("RESULT_FORESTDOMAINDATA", SqlJoinType.Inner, "RESULT.RESULTGUID = RESULT_FORESTDOMAINDATA.RESULTGUID"));
            // A simulation with a parent Monte Carlo simulation matches control categories by the
            // parent's guid; otherwise by the result row's own SimulationGuid.
            if (ParentMonteCarloSimulationGuid != null)
            {
                selectStatement.AddJoin(new JoinedTable("CONTROLCATEGORY", SqlJoinType.Inner, string.Format("CONTROLCATEGORY.SimulationGuid = '{0}' AND RESULT_FORESTDOMAINDATA.TreatmentControlCategory = CONTROLCATEGORY.ControlCategoryNo", ParentMonteCarloSimulationGuid.Value)));
            }
            else
            {
                selectStatement.AddJoin(new JoinedTable("CONTROLCATEGORY", SqlJoinType.Inner, "RESULT.SimulationGuid = CONTROLCATEGORY.SimulationGuid AND RESULT_FORESTDOMAINDATA.TreatmentControlCategory = CONTROLCATEGORY.ControlCategoryNo"));
            }
            selectStatement.AddSearchCondition(new StringSqlExpression("RESULT.SimulationGuid = '{0}'", _simulationGuid));
            selectStatement.AddSearchCondition(new StringSqlExpression("RESULT.TreatmentUnitGuid = '{0}'", treatmentUnitGuid));
            selectStatement.AddOrderByItem("Result.AlternativeNo");
            selectStatement.AddOrderByItem("Result.Period");
            selectStatement.AddOrderByItem("RESULT_TREATMENTDATA.RowNo");

            // The net present value column is added only when AlternativeSummaryData is among the
            // result types. The outer join keeps treatments whose result has no summary row,
            // giving null there.
            if (_resultTypes.Contains(typeof(AlternativeSummaryData)))
            {
                selectStatement.AddSelectItem("RESULT_ALTERNATIVESUMMARYDATA.NetPresentValue");
                selectStatement.AddJoin(new JoinedTable("RESULT_ALTERNATIVESUMMARYDATA", SqlJoinType.LeftOuter, "RESULT.RESULTGUID = RESULT_ALTERNATIVESUMMARYDATA.RESULTGUID"));
            }
            return _simulationManager.ResultDb.GetDataTable(selectStatement.GenerateSql());
        }

        public DataTable GetTreatmentUnitData()
        {
            // Passes no area type and no additional columns to LoadTreatmentUnits.
            return GetTreatmentUnitData(null);
        }

        public DataTable GetTreatmentUnitData(AreaType? areaType, IEnumerable<string> additionalColumns = null)
        {
            return SimulationManager.ResultDb.LoadTreatmentUnits(this, areaType, additionalColumns);
        }

        /// <summary>
        /// Saves the temporary data for partial results to disk
        /// </summary>
        public void SavePartial()
        {
            // Takes dataLock so no treatment program is added while the buffered rows are written
            // and cleared.
            Stopwatch partialSaveStopWatch = Stopwatch.StartNew();
            lock (dataLock)
            {
                partialSaveStopWatch.Restart();
                try
                {
                    // This is to ensure that no partial saves are performed on serialized simulation objects.
                    if (!_saved)
                    {
                        // SaveSimulationBase writes the rows tied to the simulation itself (forest
                        // domains, user definitions, control categories, parameters, mortality)
                        // once, before the first batch of result data.
                        if (_firstPartialSave)
                        {
                            _simulationManager.ResultDb.SaveSimulationBase(this, _resultForestDomains,
                                _resultUserDefinitions, _resultControlCategories, _resultParameters,
                                _mortalityDiameterClasses, _mortalityDiameterSpecies);
                            _firstPartialSave = false;
                        }
                        // Passes null for the optimization table, so optimization rows stay
                        // buffered until Save writes them with the rest of the data.
                        _simulationManager.ResultDb.SaveSimulationData(this, _results, _resultTreatmentUnits,
                            _resultSiteData, _resultStandObjectData, _resultTreatmentUnitExternalData, null, _simulationTreatments);
                        _resultStandObjectData.Clear();
                    }
                }
                finally
                {
                    // Runs whether or not the write succeeded, so buffered rows from a failed
                    // write are discarded rather than kept for a retry. Control category,
                    // parameter and forest domain tables are not cleared here because only the
                    // first base save reads them.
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
        /// Returns an instance of a class that deletes this simulation and all dependent container objects (i.e. if needed also MonteCarloSimulationContainer)
        /// </summary>
        /// <returns></returns>
        public SimulationDeleter GetDeleter()
        {
            // Reads the target database from the project's ResultConfiguration and subscribes the
            // manager to DeletedOptimizations so it hears about optimizations removed along with
            // this simulation.
            DBInfo targetDb = ((ResultConfiguration)_simulationManager.Project.GetItem(typeof(ResultConfiguration))).TargetDb;
            SimulationDeleter retval = new SimulationDeleter(targetDb, this);
            retval.DeletedOptimizations += _simulationManager.OnOptimizationsDeleted;
            return retval;
        }

        #region Save methods
        /// <summary>
        /// Creates a new optimization
        /// </summary>
        /// <param name="optimizationName">The name of the optimization</param>
        public void CreateOptimization(string optimizationName)
        {
            // Allowed once per instance. Only BestProgram treatment programs added after this call
            // get optimization rows, and Save writes the optimization header and rows.
            if (_optimizationGuid != null)
                throw new InvalidOperationException("Optimization already created");
            _optimizationGuid = Guid.NewGuid();
            _optimizationName = optimizationName;
            _optimizationTable = ResultDb.createOptimizationResultTable();
        }

        /// <summary>
        /// Saves or appends an optimization to the simulation. Use this method for clustered stand assignment.
        /// </summary>
        /// <param name="optimization">A completed optimizations including optimizationresult collection</param>
        public void SaveOptimization(IOptimization optimization)
        {
            // For stored simulations: writes the optimization header first, then one result row
            // per treatment unit alternative with its proportion, and finally tells the manager a
            // result was added.
            if (!_saved)
                throw new InvalidOperationException("Optimizations can't be saved for an unsaved simulation");
            DataTable dt = ResultDb.createOptimizationResultTable();
            
            _simulationManager.ResultDb.SaveOptimization(this, optimization);
            foreach (IOptimizationResult result in optimization.GetOptimizationResults())
            { 
                DataRow row = dt.NewRow();
                row["OptimizationGuid"] = optimization.Guid;
                row["SimulationGuid"] = _simulationGuid;
                row["TreatmentUnitGuid"] = result.TreatmentUnitGUID;
                row["AlternativeNo"] = result.AlternativeNo;
                row["Proportion"] = result.Proportion;
                dt.Rows.Add(row);
            }
            _simulationManager.ResultDb.SaveOptimizationResult(this, dt);
            _simulationManager.notifyResultChanged(ResultChangeType.ResultAdded, optimization.Guid);
        }

        #endregion

        public override string ToString()
        {
            // For number 12 this gives "12 - " followed by the date in the current culture's short
            // format.
            return _simulationNo + " - " + _simulationDate.ToShortDateString();
        }

        public string FormattedName
        {
            // Uses the description when it is non-empty and the short date otherwise.
            get { return _simulationNo + " - " + (string.IsNullOrEmpty(Description) ? _simulationDate.ToShortDateString() : Description); }
        }

        internal void AddResultType(Type resultType)
        {
            // Duplicate types are ignored, so repeated metadata rows for the same type are
            // harmless.
            if (!_saved)
                throw new InvalidOperationException("Result types can only be added to simulations read from database");
            if (!_resultTypes.Contains(resultType))
                _resultTypes.Add(resultType);
        }

        internal void AddPropertyFromDB(string propertyString)
        {
            // Duplicate property strings are ignored, as the HashSet would also do.
            if (!_saved)
                throw new InvalidOperationException("Result Properties can only be added to simulations read from database");
            if (!_selectedProperties.Contains(propertyString))
                _selectedProperties.Add(propertyString);
        }

        #region private methods

        private static void setupStaticColumns()
        {
            // Clearing first keeps a repeat call from failing on Dictionary.Add with duplicate
            // keys. mapColumns also registers each column in ColumnNamesToResultPropertyMapping
            // under the upper-cased type name.
            TreatmentUnitColumnDictionary.Clear();
            SiteDataColumnDictionary.Clear();
            StandObjectDataColumnDictionary.Clear();
            ExternalDataColumnDictionary.Clear();
            mapColumns(typeof(TreatmentUnit), TreatmentUnitColumnDictionary);
            mapColumns(typeof(SiteData), SiteDataColumnDictionary);
            mapColumns(typeof(StandObjectData), StandObjectDataColumnDictionary);
            mapColumns(typeof(TreatmentUnitExternalData), ExternalDataColumnDictionary);

            // Remove the guid from the dictionary, otherwise it'll come up twice in the finished simulation...
            PropertyInfo property = typeof(TreatmentUnit).GetProperty("TreatmentUnitGuid");
            // Only the column dictionary entry is removed; the ResultProperty registered for the
            // guid column stays in the name mapping.
            if (property != null)
            {
                TreatmentUnitColumnDictionary.Remove(property);
            }
        }

        public static void GetDatabaseStructure(List<Type> resultTypes, ISet<string> selectedProperties, out DataSet resultsDataset,
            out DataTable tUnitTable, out DataTable siteDataTable, out DataTable standObjectDataTable,
            out DataTable treatmentUnitExternalDataTable, out DataTable forestDomainTable, 
            out DataTable userDefinedTable, out DataTable controlCategoryTable, out DataTable parameterTable,
            out DataTable mortalityDiameterClasses, out DataTable mortalityDiameterSpecies, out DataTable simulationTreatmentsTable,
            out DataTable habitatSimulationTable, out DataTable habitatSimulationModelTable, out DataTable habitatSimulationResult)
        {
            // Only the one-time setup is under the lock; the mapping and table building that
            // follow run outside it.
            lock (_concLock)
            {
                if (!_columnDictionariesInitialized)
                {
                    setupStaticColumns();
                    _columnDictionariesInitialized = true;
                }
            }
            // Local mapper arrays are used here, so the schema can be built for any list of types
            // without touching an instance's own mappers.
            ColumnMapper[][] beforeColumnMapper = new ColumnMapper[resultTypes.Count][];
            ColumnMapper[][] treatmentColumnMapper = new ColumnMapper[resultTypes.Count][];
            ColumnMapper[][] afterColumnMapper = new ColumnMapper[resultTypes.Count][];
            PropertyInfo[][] resultProperties = new PropertyInfo[resultTypes.Count][];

            mapResultColumns(resultTypes, ref beforeColumnMapper, ref treatmentColumnMapper, ref afterColumnMapper, ref resultProperties, selectedProperties);

            ResultData[] resultData;
            // The ResultData array produced here is discarded; callers only get the DataSet with
            // the table schemas.
            resultsDataset = createResultsDataSet(resultTypes, out resultData, beforeColumnMapper, treatmentColumnMapper, afterColumnMapper, resultProperties);
            tUnitTable = createTreatmentUnitTable();
            siteDataTable = createSiteDataTable();
            standObjectDataTable = createStandObjectDataTable();
            treatmentUnitExternalDataTable = createTreatmentUnitExternalDataTable();
            forestDomainTable = createForestDomainTable();
            userDefinedTable = createUserResultDefinedTable();
            controlCategoryTable = createControlCategoryTable();
            parameterTable = createParameterTable();
            mortalityDiameterClasses = createMortalityDiameterClassesTable();
            mortalityDiameterSpecies = createMortalityDiameterClassesSpeciesTable();
            simulationTreatmentsTable = createSimulationTreatmentsTable();
            habitatSimulationTable = createHabitatSimulationTable();
            habitatSimulationModelTable = createHabitatSimulationModelTable();
            habitatSimulationResult = createHabitatSimulationResultTable();
        }

        /// <summary>
        /// Modifies the db to contain all columns (currently not in the on used for calling) for any selectedProperties
        /// After this call the desired simulations can be generated and stored with the information required
        /// </summary>
        /// <param name="simulationManager"></param>
        /// <param name="selectedProperties"></param>
        public static void InitFullResultDatabase(SimulationManager simulationManager, IDictionary<Type, IList<ResultProperty>> selectedProperties)
        {
            new Simulation(simulationManager, selectedProperties);
        }

        /// <summary>
        /// Removes a treatmentunit from this simulation and any dependent stand objects if they are no longer used.
        /// </summary>
        /// <param name="treatmentUnit"></param>
        public void RemoveTreatmentUnit(Guid treatmentUnit)
        {
            // Cached values such as TreatmentUnitCount and the GetLast results are left as they
            // were.
            _simulationManager.ResultDb.DeleteTreatmentUnitFromSimulation(this._simulationGuid, treatmentUnit);
        }

        /// <summary>
        /// Loads the control categories of the simulation.
        /// </summary>
        [Browsable(false)]
        internal DataTable GetResultControlCategories()
        {
            return _simulationManager.ResultDb.LoadControlCategories(this);
        }

        internal void OnTreatmentProgramSaved(CancelEventArgs e)
        {
            // Handlers get the caller's CancelEventArgs, so a Cancel set by a handler can be read
            // by the caller afterwards.
            if (ResultsSaved != null)
            {
                ResultsSaved(this, e);
            }
        }

        internal void OnResultsGenerated(CancelEventArgs e)
        {
            if (ResultGenerated != null)
            {
                ResultGenerated(this, e);
            }
        }

        private static DataTable createControlCategoryTable()
        {
            // Keyed by (SimulationGuid, ControlCategoryNo), so adding two categories with the same
            // number throws a ConstraintException. TreatmentControlCategory may not be null and
            // gets a default.
            DataTable table = new DataTable("CONTROLCATEGORY");
            table.Columns.Add("SimulationGuid", typeof (Guid));
            table.Columns.Add("ControlCategoryNo", typeof (int));
            DataColumn name = new DataColumn("ControlCategoryName", typeof (string));
            name.MaxLength = 100;
            table.Columns.Add(name);
            DataColumn type = new DataColumn("TreatmentControlCategory", typeof (bool));
            type.AllowDBNull = false;
            type.DefaultValue = 0;
            table.Columns.Add(type);

            table.PrimaryKey = new[] { table.Columns["SimulationGuid"], table.Columns["ControlCategoryNo"] };
            return table;
        }

        private static DataTable createForestDomainTable()
        {
            // One row per forest domain, keyed by simulation and domain number; names longer than
            // 250 characters are rejected by the column's MaxLength.
            DataTable table = new DataTable("FORESTDOMAIN");
            table.Columns.Add("SimulationGuid", typeof (Guid));
            table.Columns.Add("ForestDomainNo", typeof (int));
            DataColumn name = new DataColumn("ForestDomainName", typeof (string));
            name.MaxLength = 250;
            table.Columns.Add(name);
            table.Columns.Add("ForestDomainGuid", typeof (Guid));

            table.PrimaryKey = new[] {table.Columns["SimulationGuid"], table.Columns["ForestDomainNo"]};
            return table;
        }

        private static DataTable createUserResultDefinedTable()
        {
            // One description per user-defined result, keyed by simulation and definition id.
            DataTable table = new DataTable("USERRESULTDEFINED");
            table.Columns.Add("SimulationGuid", typeof(Guid));
            table.Columns.Add("DefinitionId", typeof(int));
            DataColumn name = new DataColumn("Description", typeof(string));
            name.MaxLength = 50;
            table.Columns.Add(name);

            table.PrimaryKey = new[] { table.Columns["SimulationGuid"], table.Columns["DefinitionId"] };
            return table;
        }

        private static DataTable createParameterTable()
        {
            // Stores every serializable control table property of every control category, with the
            // value held as a string in ParameterValue.
            DataTable table = new DataTable("PARAMETER");
            table.Columns.Add("SimulationGuid", typeof (Guid));
            table.Columns.Add("ControlCategoryNo", typeof (int));
            DataColumn column = new DataColumn("ControlTable", typeof (string));
            column.MaxLength = 255;
            table.Columns.Add(column);
            column = new DataColumn("Property", typeof (string));
            column.MaxLength = 50;
            table.Columns.Add(column);
            DataColumn paramValue = new DataColumn("ParameterValue", typeof(string));
            table.Columns.Add(paramValue);

            // The name if the control Property is part of the key due to objects that contain lists...
            table.PrimaryKey = new[]
                                   {
                                       table.Columns["SimulationGuid"], table.Columns["ControlCategoryNo"],
                                       table.Columns["ControlTable"], table.Columns["Property"]
                                   };
            return table;
        }

        private static DataTable createMortalityDiameterClassesTable()
        {
            // One row per flattened mortality diameter class; RowNo is the class index and must be
            // unique within a simulation.
            DataTable table = new DataTable("USERMORTALITYDEFINITION");
            table.Columns.Add("SimulationGuid", typeof(Guid));
            table.Columns.Add("RowNo", typeof(int));
            table.Columns.Add("DefIndex", typeof(int));
            table.Columns.Add("UseSpeciesGroups", typeof(bool));
            table.Columns.Add("MinDiameter", typeof(int));
            table.Columns.Add("MaxDiameter", typeof(int));

            table.PrimaryKey = new[]
                                   {
                                       table.Columns["SimulationGuid"],
                                       table.Columns["RowNo"]
                                   };
            return table;
        }

        private static DataTable createHabitatSimulationTable()
        {
            // Schema for habitat simulations, keyed by their guid; not filled here, only created
            // with the database structure.
            DataTable table = new DataTable("HABITATSIMULATION");
            table.Columns.Add("HabitatSimulationGuid", typeof(Guid));
            table.Columns.Add("OptimizationGuid", typeof(Guid));
            table.Columns.Add("Date", typeof(DateTime));
            table.PrimaryKey = new[]
                               {
                                   table.Columns["HabitatSimulationGuid"]
                               };
            return table;
        }

        private static DataTable createHabitatSimulationModelTable()
        {
            // Habitat model rows link to a habitat simulation through HabitatSimulationGuid; the
            // text columns are capped at 100 characters.
            DataTable table = new DataTable("HABITATSIMULATIONMODEL");
            table.Columns.Add("HabitatSimulationModelGuid", typeof(Guid));
            table.Columns.Add("HabitatSimulationGuid", typeof(Guid));
            DataColumn name = new DataColumn("HabitatModelName", typeof(string));
            name.MaxLength = 100;
            table.Columns.Add(name);
            DataColumn displayName = new DataColumn("HabitatModelDisplayName", typeof(string));
            displayName.MaxLength = 100;
            table.Columns.Add(displayName);
            DataColumn description = new DataColumn("HabitatModelDescription", typeof(string));
            description.MaxLength = 100;
            table.Columns.Add(description);
            table.PrimaryKey = new[]
                               {
                                   table.Columns["HabitatSimulationModelGuid"]
                               };
            return table;
        }

        private static DataTable createHabitatSimulationResultTable()
        {
            // ResultGuid is Int64 here, matching the numeric ResultGuid of the RESULT table rather
            // than a Guid.
            DataTable table = new DataTable("HABITATSIMULATIONRESULT");
            table.Columns.Add("HabitatSimulationModelGuid", typeof(Guid));
            table.Columns.Add("ResultGuid", typeof(Int64));
            table.Columns.Add("MeanHVk", typeof(double));
            table.PrimaryKey = new[]
                               {
                                   table.Columns["HabitatSimulationModelGuid"],
                                   table.Columns["ResultGuid"]
                               };
            return table;
        }

        private static DataTable createMortalityDiameterClassesSpeciesTable()
        {
            // Keyed by simulation, definition index and species, so listing the same species twice
            // for one definition throws a ConstraintException.
            DataTable table = new DataTable("USERMORTALITYSPECIES");
            table.Columns.Add("SimulationGuid", typeof(Guid));
            table.Columns.Add("DefIndex", typeof(int));
            table.Columns.Add("Species", typeof(int));

            table.PrimaryKey = new[]
                                   {
                                       table.Columns["SimulationGuid"], 
                                       table.Columns["DefIndex"],
                                       table.Columns["Species"]
                                   };
            return table;
        }

        internal static DataTable createSimulationTreatmentsTable()
        {
            // Has no primary key, so a program can hold several treatments in the same period. The
            // three identifying columns reject nulls, and columns left unset, such as YearOffset,
            // stay DBNull.
            DataTable table = new DataTable("SIMULATIONTREATMENTS");
            DataColumn column = table.Columns.Add("SimulationGuid", typeof(Guid));
            DataColumn column2 = table.Columns.Add("TreatmentUnitGuid", typeof(Guid));
            DataColumn column3 = table.Columns.Add("AlternativeNo", typeof(int));
            column.AllowDBNull = false;
            column2.AllowDBNull = false;
            column3.AllowDBNull = false;
            table.Columns.Add("Treatment", typeof(int));
            table.Columns.Add("Period", typeof(int));
            table.Columns.Add("Year", typeof(float));
            table.Columns.Add("YearOffset", typeof(float));
            table.Columns.Add("RegenerationSpecies", typeof(int));
            table.Columns.Add("ThinningIntensity", typeof(float));
            table.Columns.Add("Enforced", typeof(bool));
            return table;
        }

        private static DataSet createResultsDataSet(IList<Type> resultTypes, out ResultData[] resultData, ColumnMapper[][] beforeColumnMapper,
            ColumnMapper[][] treatmentColumnMapper, ColumnMapper[][] afterColumnMapper, PropertyInfo[][] resultProperties)
        {
            // Slot 0 of resultData wraps the RESULT table and slot i + 1 the table of
            // resultTypes[i], hence the extra element.
            DataSet dataSet = new DataSet("RESULTS");
            resultData = new ResultData[resultTypes.Count + 1];

            // Add main table.
            DataTable table = new DataTable("RESULT");
            List<DataColumn> resultGuidColumns = new List<DataColumn>();
            // ResultGuid is the primary key; saveResults fills it with ids from the manager, and
            // every result type table joins back to RESULT through it.
            resultGuidColumns.Add(table.Columns.Add("ResultGuid", typeof(Int64)));

            List<DataColumn> alternateKeyList = new List<DataColumn>();
            alternateKeyList.Add(table.Columns.Add("SimulationGuid", typeof(Guid)));
            alternateKeyList.Add(table.Columns.Add("TreatmentUnitGUID", typeof(Guid)));
            alternateKeyList.Add(table.Columns.Add("Generation", typeof(int)));
            alternateKeyList.Add(table.Columns.Add("TreatmentSystem", typeof(int)));
            alternateKeyList.Add(table.Columns.Add("AlternativeNo", typeof(int)));
            alternateKeyList.Add(table.Columns.Add("Period", typeof(int)));

            table.PrimaryKey = resultGuidColumns.ToArray<DataColumn>();
            // The alternate key makes each (simulation, unit, generation, treatment system,
            // alternative, period) combination unique within the DataTable.
            UniqueConstraint constraint = new UniqueConstraint("AlternateKey", alternateKeyList.ToArray<DataColumn>(), false);
            table.Constraints.Add(constraint);
            table.Columns.Add("PeriodYear", typeof(float));
            dataSet.Tables.Add(table);
            resultData[0] = new ResultData(table);

            for (int i = 0; i < resultTypes.Count; i++)
            {
                Type t = resultTypes[i];
                DataTable resultDataTable = new DataTable(GetTableName(t));

                List<DataColumn> keyColumns = new List<DataColumn>();

                resultDataTable.Columns.Add("ResultGuid", typeof(Int64));
                keyColumns.Add(resultDataTable.Columns["ResultGuid"]);

                // mapResultColumns has already rejected types without this attribute in both code
                // paths that call this method, so attrib is non-null here.
                TreatmentUnitResultAttribute attrib = (TreatmentUnitResultAttribute)Attribute.GetCustomAttribute(t, typeof(TreatmentUnitResultAttribute));
                // Types that write several rows per result get RowNo as a second key column,
                // filled from the result object's RowNo property.
                if (attrib.MultipleResultRows || attrib.ClassDistributedResultRows)
                {
                    resultDataTable.Columns.Add("RowNo", typeof(int));
                    keyColumns.Add(resultDataTable.Columns["RowNo"]);
                }

                List<ColumnMapper[]> columnMapperList = new List<ColumnMapper[]>();
                if (beforeColumnMapper[i] != null)
                {
                    columnMapperList.Add(beforeColumnMapper[i]);
                }
                if (afterColumnMapper[i] != null)
                {
                    columnMapperList.Add(afterColumnMapper[i]);
                }
                if (treatmentColumnMapper[i] != null)
                {
                    columnMapperList.Add(treatmentColumnMapper[i]);
                }

                // Columns are created property by property across phases, so with before and after
                // they come out as A_Before, A_After, B_Before, B_After. Every mapper array has
                // one entry per element of resultProperties[i], which mapResultColumns guarantees.
                for (int j = 0; j < resultProperties[i].Length; j++)
                {
                    foreach (ColumnMapper[] mapper in columnMapperList)
                    {
                        mapper[j].CreateColumns(resultDataTable);
                    }
                }

                // The additional key properties are looked up by their plain property names.
                // mapResultColumns keeps them in every selection, so their columns exist here.
                keyColumns.AddRange(TreatmentUnitResultAttribute.GetAdditionalKeyProperties(t).Select(pi => resultDataTable.Columns[pi.Name]));
                resultDataTable.PrimaryKey = keyColumns.ToArray();

                dataSet.Tables.Add(resultDataTable);
                resultData[i + 1] = new ResultData(resultDataTable);
            }

            return dataSet;
        }

        private static DataTable createTreatmentUnitTable()
        {
            DataTable resultDataTable = new DataTable("TREATMENTUNIT");

            List<DataColumn> keyColumns = new List<DataColumn>();

            // Every per-unit table is keyed by (SimulationGuid, TreatmentUnitGUID), so each
            // treatment unit gets at most one row per simulation in each of them.
            keyColumns.Add(resultDataTable.Columns.Add("SimulationGuid", typeof(Guid)));
            keyColumns.Add(resultDataTable.Columns.Add("TreatmentUnitGUID", typeof(Guid)));
            resultDataTable.PrimaryKey = keyColumns.ToArray();

            foreach (KeyValuePair<PropertyInfo, ColumnMapper> item in TreatmentUnitColumnDictionary)
            {
                item.Value.CreateColumns(resultDataTable);
            }
            return resultDataTable;
        }

        private static DataTable createStandObjectDataTable()
        {
            DataTable resultDataTable = new DataTable("STANDOBJECTDATA");

            List<DataColumn> keyColumns = new List<DataColumn>();

            keyColumns.Add(resultDataTable.Columns.Add("SimulationGuid", typeof(Guid)));
            keyColumns.Add(resultDataTable.Columns.Add("TreatmentUnitGUID", typeof(Guid)));
            resultDataTable.PrimaryKey = keyColumns.ToArray();

            foreach (KeyValuePair<PropertyInfo, ColumnMapper> item in StandObjectDataColumnDictionary)
            {
                item.Value.CreateColumns(resultDataTable);
            }
            return resultDataTable;
        }

        private static DataTable createTreatmentUnitExternalDataTable()
        {
            DataTable resultDataTable = new DataTable("TREATMENTUNITEXTERNALDATA");

            List<DataColumn> keyColumns = new List<DataColumn>();

            keyColumns.Add(resultDataTable.Columns.Add("SimulationGuid", typeof(Guid)));
            keyColumns.Add(resultDataTable.Columns.Add("TreatmentUnitGUID", typeof(Guid)));
            resultDataTable.PrimaryKey = keyColumns.ToArray();

            foreach (KeyValuePair<PropertyInfo, ColumnMapper> item in ExternalDataColumnDictionary)
            {
                // The guid property is matched by exact name and skipped because the key column
                // added above already holds it.
                if (!item.Key.Name.Equals("TreatmentUnitGuid"))
                    item.Value.CreateColumns(resultDataTable);
            }
            return resultDataTable;
        }

        private static DataTable createSiteDataTable()
        {
            DataTable resultDataTable = new DataTable("SITEDATA");

            List<DataColumn> keyColumns = new List<DataColumn>();

            keyColumns.Add(resultDataTable.Columns.Add("SimulationGuid", typeof(Guid)));
            keyColumns.Add(resultDataTable.Columns.Add("TreatmentUnitGUID", typeof(Guid)));
            resultDataTable.PrimaryKey = keyColumns.ToArray();

            foreach (KeyValuePair<PropertyInfo, ColumnMapper> item in SiteDataColumnDictionary)
            {
                item.Value.CreateColumns(resultDataTable);
            }
            return resultDataTable;
        }

        /// <summary>
        /// Writes one CONTROLCATEGORY row per category and one PARAMETER row per serializable
        /// property of each control table. Object-typed properties are skipped. Two control tables
        /// of the same type in one category would repeat a key and throw a ConstraintException.
        /// </summary>
        private void fillControlCategoryAndParameterTables(IEnumerable<IProjectItem> controlCategories)
        {
            // Each project item passed in must be a ControlCategory; the foreach cast throws
            // InvalidCastException otherwise.
            foreach (ControlCategory controlCategory in controlCategories)
            {
                DataRow row = _resultControlCategories.NewRow();
                row["SimulationGuid"] = _simulationGuid;
                row["ControlCategoryNo"] = controlCategory.ControlCategoryNo;
                row["ControlCategoryName"] = controlCategory.Name;
                row["TreatmentControlCategory"] = controlCategory.CategoryType;
                _resultControlCategories.Rows.Add(row);

                foreach (object controlTable in controlCategory.ControlTables)
                {
                    foreach (PropertyInfo controlProp in
                        ControlTableManager.GetSerializableProperties(controlTable.GetType(), true))
                    {
                        if (controlProp.PropertyType == typeof(Object)) continue;

                        DataRow newRow = _resultParameters.NewRow();
                        newRow["SimulationGuid"] = _simulationGuid;
                        newRow["ControlCategoryNo"] = controlCategory.ControlCategoryNo;
                        newRow["ControlTable"] = controlTable.GetType().Name;
                        newRow["Property"] = controlProp.Name;
                        newRow["ParameterValue"] = controlProp.GetValue(controlTable, null);
                        _resultParameters.Rows.Add(newRow);
                    }
                }
            }
        }

        void fillForestDomainTable(IEnumerable<ForestDomain> forestDomains)
        {
            foreach (ForestDomain forestDomain in forestDomains)
            {
                // Each domain is stored under its number, name and guid; a repeated domain number
                // throws because of the table's key.
                DataRow row = _resultForestDomains.NewRow();
                row["SimulationGuid"] = _simulationGuid;
                row["ForestDomainNo"] = forestDomain.DomainNo;
                row["ForestDomainName"] = forestDomain.Name;
                row["ForestDomainGuid"] = forestDomain.Id;
                _resultForestDomains.Rows.Add(row);
            }
        }

        void fillUserResultDefinedTable(UserResultDefinition definition)
        {
            // Writes every definition slot, not only the used ones, with 1-based ids: slot 0
            // becomes DefinitionId 1. The "Definitionid" spelling still resolves to the
            // DefinitionId column because DataRow name lookup falls back to a case-insensitive
            // match.
            for (int index = 0; index < UserResultDefinition.NumberOfResults; ++index)
            {
                DataRow row = _resultUserDefinitions.NewRow();
                row["SimulationGuid"] = _simulationGuid;
                row["Definitionid"] = index + 1;
                row["Description"] = definition[index].Description;
                _resultUserDefinitions.Rows.Add(row);
            }
        }

        void fillMortalityTables(UserMortalityDefinition userMortalityDefinition)
        {
            // Writes one USERMORTALITYDEFINITION row per flattened diameter class and remembers
            // one species definition per definition index. The last class seen for an index wins,
            // which is harmless when the classes of one definition share it.
            IList<MortalityPerDiameterClassData.DataContainer> dataContainers =
                MortalityPerDiameterClassData.ConstructFlatDefinitionList(userMortalityDefinition);

            Dictionary<int, UserMortalityDataDefinition> specieslists = new Dictionary<int, UserMortalityDataDefinition>();

            foreach (MortalityPerDiameterClassData.DataContainer mortalityDiameterClass in dataContainers)
            {
                DataRow dr = _mortalityDiameterClasses.NewRow();
                dr["SimulationGuid"] = _simulationGuid;
                dr["RowNo"] = mortalityDiameterClass.ClassIndex;
                dr["DefIndex"] = mortalityDiameterClass.DefinitionIndex;
                dr["UseSpeciesGroups"] = userMortalityDefinition.UseSpeciesGroups;
                dr["MinDiameter"] = mortalityDiameterClass.DiameterClass.Min;
                dr["MaxDiameter"] = mortalityDiameterClass.DiameterClass.Max;

                specieslists[mortalityDiameterClass.DefinitionIndex] =
                    mortalityDiameterClass.DataDefinition;

                _mortalityDiameterClasses.Rows.Add(dr);
            }

            foreach (KeyValuePair<int, UserMortalityDataDefinition> specieslist in specieslists)
            {
                // The definition-wide UseSpeciesGroups flag decides whether species group codes or
                // single species codes are stored; both go into the same integer Species column.
                if (userMortalityDefinition.UseSpeciesGroups)
                {
                    foreach (
                        SpeciesEnumContainer speciesGroupContainer in specieslist.Value.SpeciesGroups)
                    {
                        DataRow dr = _mortalityDiameterSpecies.NewRow();
                        dr["SimulationGuid"] = _simulationGuid;
                        dr["DefIndex"] = specieslist.Key;
                        dr["Species"] = (int)speciesGroupContainer.SpeciesGroupCode;
                        _mortalityDiameterSpecies.Rows.Add(dr);
                    }
                }
                else
                {
                    foreach (
                        SpeciesEnumContainer speciesGroupContainer in specieslist.Value.Species)
                    {
                        DataRow dr = _mortalityDiameterSpecies.NewRow();
                        dr["SimulationGuid"] = _simulationGuid;
                        dr["DefIndex"] = specieslist.Key;
                        dr["Species"] = (int)speciesGroupContainer.SpeciesCode;
                        _mortalityDiameterSpecies.Rows.Add(dr);
                    }
                }
            }
        }

        public static string GetTableName(Type t)
        {
            // A type carrying TreatmentUnitResultAttribute named VolumeData maps to
            // "RESULT_VOLUMEDATA"; a type without it maps to just "VOLUMEDATA".
            if (Attribute.GetCustomAttribute(t, typeof (TreatmentUnitResultAttribute)) == null)
            {
                return t.Name.ToUpper();
            }
            else
            {
                return "RESULT_" + t.Name.ToUpper();
            }
        }

        /// <summary>
        /// Before columns get a _Before suffix, and the species name goes before it, as in
        /// Volume_Pine_Before. After columns get an _After suffix, as in mapResultColumns, and
        /// Treatment uses no suffix.
        /// </summary>
        public String GetColumnName(PropertyInfo property, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType)
        {
            String prefix = property.Name;
            String postFix = String.Empty;

            // Volume, species Pine and After give postfix "_After", then "_Pine_After", so the
            // name becomes "Volume_Pine_After". Treatment with no species gives plain "Volume".
            // The species is formatted with its enum name.
            if (treatmentUnitResultType == TreatmentUnitResultType.Before || treatmentUnitResultType == TreatmentUnitResultType.After)
                postFix += "_" + treatmentUnitResultType;

            if (species != null)
                postFix = "_" + species + postFix;

            return prefix + postFix;
        }

        public static String GetColumnName(ResultProperty property)
        {
            // Uses a SimulationReader not bound to any simulation, so the name depends only on the
            // property.
            SimulationReader simulationReader = new SimulationReader();
            return simulationReader.GetColumnName(property);
        }

        public static DataTable GetEmptyDataTable(ResultProperty property)
        {
            // Builds the empty shape of a value query: identifying columns first, then
            // alternative, period and row number only where the property's result kind has them,
            // and a value column last.
            DataTable table = new DataTable();

            table.Columns.Add("DESCRIPTION", typeof (string));
            table.Columns.Add("TREATMENTUNITGUID", typeof(Guid));
            if (property.TreatmentUnitResult != null)
            {
                table.Columns.Add("ALTERNATIVENO", typeof (int));
                if (!property.SingleResult)
                {
                    table.Columns.Add("PERIOD", typeof (int));
                }
                if (property.HasRows)
                {
                    table.Columns.Add("ROWNO", typeof (int));
                }
            }

            Type t = property.Property.PropertyType;
            // hack .. speciescollection is the only type where the sqltype is determined by another type
            Type sqlColumnType = t == typeof (SpeciesCollection) ? typeof (double) : t;

            // Nullable<T> is unwrapped to T; any other generic type is rejected. An int? property
            // gives an int column, and an enum property gives int after the next step.
            if (sqlColumnType.IsGenericType)
            {
                if (sqlColumnType.GetGenericTypeDefinition() != typeof (Nullable<>))
                    throw new ArgumentException("Unsupported type " + sqlColumnType.FullName + " for property " + t.Name);
                sqlColumnType = sqlColumnType.GetGenericArguments()[0];
            }
            if (sqlColumnType.IsEnum)
            {
                sqlColumnType = typeof (int);
            }

            table.Columns.Add(GetColumnName(property), sqlColumnType);

            return table;
        }

        /// <summary>
        /// Properties declared on these types need no extra join, because the TREATMENTUNIT and
        /// SIMULATION tables are already part of the non-result select statement.
        /// </summary>
        private static ISet<Type> TableTypesToSkipJoin = new HashSet<Type>() { typeof(TreatmentUnit), typeof(Simulation) };

        public static SelectStatement GetSelectStatement(IEnumerable<Simulation> simulations, ResultProperty property, double? defaultValue)
        {
            string resultTable;
            // The first simulation supplies the reader and its SelectedProperties for every
            // simulation in the list, and an empty list makes First throw
            // InvalidOperationException.
            Simulation simulation = simulations.First();
            SimulationReader simulationReader = new SimulationReader(simulation);
            SelectStatement selectStatement;

            if (property.TreatmentUnitResult == null)
            {
                // Is a non result property i.e. a property on TreatmentUnit
                selectStatement = getSelectStatementForNonResultProperty(simulations, property, out resultTable);
            }
            else
            {
                selectStatement = getSelectStatementForResultProperty(simulations, property, simulationReader, out resultTable);
            }

            String columnName = simulationReader.GetColumnName(property);
            // A species-filtered property is selected as the sum of its species columns, so for
            // columns c1 and c2 the select item is "name = ([table].[c1] + [table].[c2])". If the
            // reader returns no names, nothing is selected for the value and columnName keeps its
            // plain name.
            if (property.Species != null && property.Species.Count >= 1)
            {
                bool first = false;

                StringBuilder sb = new StringBuilder();
                bool firstColumn = true;
                var ignoredTypes = new HashSet<Type>{typeof(StandObjectData)};
                foreach (String name in simulationReader.GetColumnNames(property, simulation.SelectedProperties, ignoredTypes))
                {
                    first = true;
                    if (firstColumn)
                    {
                        sb.Append("(");
                        firstColumn = false;
                    }
                    else
                    {
                        sb.Append(" + ");
                    }
                    sb.AppendFormat("[{0}].[{1}]", resultTable, name);
                }
                if (first)
                {
                    sb.Append(")");

                    StringBuilder sb1 = new StringBuilder();
                    sb1.Append(columnName).Append(" = ");
                    sb1.Append(sb);

                    selectStatement.AddSelectItem(new StringSqlExpression(sb1.ToString()));
                    columnName = sb.ToString();
                }
            }
            else
            {
                columnName = String.Format("[{0}].[{1}]", resultTable, columnName);
                selectStatement.AddSelectItem(new StringSqlExpression(columnName));
            }


            // Rows equal to the default value are filtered out. The number is written with a '.'
            // separator whatever the current culture, so 0.5 gives "<> 0.5". Rows with a NULL
            // value are dropped too, since a SQL comparison with NULL is not true.
            if (defaultValue.HasValue && property.DefaultValueAllowed)
            {
                System.Globalization.NumberFormatInfo numberFormat = new System.Globalization.NumberFormatInfo()
                                                                     {
                                                                         NumberDecimalSeparator = "."
                                                                     };
                selectStatement.AddSearchCondition(new StringSqlExpression(@"{0} <> {1}", columnName, defaultValue.Value.ToString(numberFormat)));
            }

            return selectStatement;
        }

        /// <summary>
        /// Adds a treatment program to the simulation. Results are written to the database when enough rows have been accumulated.
        /// </summary>
        /// <param name="treatmentProgram"></param>
        public void SaveTreatmentProgram(TreatmentProgram treatmentProgram)
        {
            if (_saved)
                throw new InvalidOperationException("New treatment programs cannot be added to a saved simulation");

            Stopwatch saveStopWatch = Stopwatch.StartNew();
            // Numbering, unit rows, results and optimization rows are all built under the static
            // dataLock, so concurrent callers cannot hand out the same alternative number.
            lock (dataLock)
            {
                saveStopWatch.Restart();
                bool newTreatmentUnit = false;
                int alternativeNo;
                Guid treatmentUnitGuid = treatmentProgram.TreatmentUnitGuid;
                // The first program for a unit finds no entry, stores 0 and is then incremented to
                // alternative 1; the next program for that unit gets 2, and so on.
                if (!_alternativeNumbers.TryGetValue(treatmentUnitGuid, out alternativeNo))
                {
                    _alternativeNumbers.Add(treatmentUnitGuid, alternativeNo);
                    newTreatmentUnit = true;
                }
                alternativeNo++;
                _alternativeNumbers[treatmentUnitGuid] = alternativeNo;

                // Unit, site, stand object and external data are written once per unit, with its
                // first program. The program then releases its TreatmentUnit, so later programs
                // for the same unit do not need it.
                if (newTreatmentUnit)
                {
                    saveTreatmentUnit(treatmentProgram.TreatmentUnit, treatmentUnitGuid);
                    treatmentProgram.FreeTreatmentUnit();
                }

                saveResults(treatmentUnitGuid, alternativeNo, treatmentProgram);
                saveSimulationTreatments(treatmentProgram, treatmentUnitGuid, alternativeNo);

                // Only best programs are recorded, and only after CreateOptimization has created
                // the table; their area-weighted net present value is added to NPVSum.
                if (_optimizationTable != null && treatmentProgram.BestProgram)
                {
                    DataRow row = _optimizationTable.NewRow();
                    row["OptimizationGuid"] = _optimizationGuid ?? Guid.Empty;
                    row["SimulationGuid"] = _simulationGuid;
                    row["TreatmentUnitGuid"] = treatmentProgram.TreatmentUnitGuid;
                    row["AlternativeNo"] = alternativeNo;
                    row["Proportion"] = treatmentProgram.Proportion;
                    _optimizationTable.Rows.Add(row);
                    _bestProgramsNpvSum += treatmentProgram.NetPresentValue * treatmentProgram.TreatmentUnitArea;
                }
                addToResultsCount(1);
            }

            // Checked after the lock is released: once any result table holds more than 9000 rows,
            // SavePartial writes and clears the buffers, taking the lock again itself.
            if (_results.Max(r => r.Count) > 9000)
            {
                SavePartial();
            }
        }

        private static SelectStatement getSelectStatementForNonResultProperty(IEnumerable<Simulation> simulations, ResultProperty property, out String resultTable)
        {
            // Non-result properties are read per treatment unit: SIMULATION joined to
            // TREATMENTUNIT on the simulation guid, ordered by unit description.
            resultTable = GetTableName(property.Property.DeclaringType);
            SelectStatement selectStatement = new SelectStatement("SIMULATION");

            ISqlExpression description = new ColumnItem("TREATMENTUNIT", "DESCRIPTION");
            ISqlExpression treatmentUnitGuid = new ColumnItem("TREATMENTUNIT", "TREATMENTUNITGUID");
            selectStatement.AddSelectItem(description);
            selectStatement.AddSelectItem(treatmentUnitGuid);
            selectStatement.AddOrderByItem(description);

            JoinedTable tunitJoin = new JoinedTable("TREATMENTUNIT", SqlJoinType.Inner,
                                                    new StringSqlExpression
                                                        (
                                                        "SIMULATION.SimulationGuid = TREATMENTUNIT.SimulationGuid"));
            selectStatement.AddJoin(tunitJoin);
            // Other declaring types join their own table on both the unit guid and the simulation
            // guid, since rows of those tables exist per unit and simulation.
            if (!TableTypesToSkipJoin.Contains(property.Property.DeclaringType))
            {
                StringSqlExpression resultJoin = new StringSqlExpression(@"[{0}].[{2}] = [{1}].[{2}] AND [{0}].[{3}] = [{1}].[{3}]", resultTable, "TREATMENTUNIT", "TREATMENTUNITGUID", "SIMULATIONGUID");
                selectStatement.AddJoin(new JoinedTable(resultTable, SqlJoinType.Inner, resultJoin));
            }

            // Quotes each simulation guid and joins them with commas, so two simulations give "IN
            // ('g1','g2')".
            var simulationGuids = string.Join(",", simulations.Select(simulation => string.Format("'{0}'", simulation.Guid)));

            selectStatement.AddSearchCondition(new StringSqlExpression(@"SIMULATION.SimulationGuid IN ({0})", simulationGuids));
            return selectStatement;
        }

        private static SelectStatement getSelectStatementForResultProperty(IEnumerable<Simulation> simulations, ResultProperty property, SimulationReader reader, out String resultTable)
        {
            resultTable = GetTableName(property.Property.DeclaringType);
            SelectStatement selectStatement = new SelectStatement("RESULT");

            ISqlExpression description = new ColumnItem("TREATMENTUNIT", "DESCRIPTION");
            ISqlExpression treatmentUnitGuid = new ColumnItem("RESULT", "TREATMENTUNITGUID");
            ISqlExpression alternativeNo = new ColumnItem("RESULT", "ALTERNATIVENO");
            selectStatement.AddSelectItem(description);
            selectStatement.AddSelectItem(treatmentUnitGuid);
            selectStatement.AddSelectItem(alternativeNo);
            selectStatement.AddOrderByItem(description);
            selectStatement.AddOrderByItem(alternativeNo);

            // Single-result properties are stored only for period 0, so the query restricts to it
            // and leaves out period and row columns.
            if (property.SingleResult)
            {
                selectStatement.AddSearchCondition(new StringSqlExpression("RESULT.Period = 0"));
            }
            else
            {
                ISqlExpression period = new ColumnItem("RESULT", "PERIOD");
                selectStatement.AddSelectItem(period);
                selectStatement.AddOrderByItem(period);
                // For types with several rows per result, the row number comes from the result
                // type table, because RESULT has no row column.
                if (property.HasRows)
                {
                    ISqlExpression row = new ColumnItem(resultTable, "ROWNO");
                    selectStatement.AddSelectItem(row);
                    selectStatement.AddOrderByItem(row);
                }
            }

            selectStatement.AddJoin(reader.TreatmentUnitJoin);

            // Joins the property's table to the reader's main table on the reader's key column.
            StringSqlExpression resultJoin = new StringSqlExpression(@"[{0}].[{2}] = [{1}].[{2}]", resultTable, reader.MainTable, reader.MainKeyColumn);
            selectStatement.AddJoin(new JoinedTable(resultTable, SqlJoinType.Inner, resultJoin));

            var simulationGuids = string.Join(",", simulations.Select(simulation => string.Format("'{0}'", simulation.Guid)));    
            selectStatement.AddSearchCondition(new StringSqlExpression(@"RESULT.SimulationGuid IN ({0})", simulationGuids));

            return selectStatement;
        }

        private void initializeDatabase(bool skipInit)
        {
            // Fills this instance's mappers and _results for its own result types and selection;
            // saveResults depends on these exact index layouts.
            mapResultColumns(_resultTypes, ref _beforeColumnMapper, ref _treatmentColumnMapper, ref _afterColumnMapper, ref _resultProperties, _selectedProperties);

            createResultsDataSet(_resultTypes, out _results, _beforeColumnMapper, _treatmentColumnMapper, _afterColumnMapper, _resultProperties);
            DataSet resultsDataset;
            // Builds the schema for every result type found in the calling assembly, so the
            // database gets columns for all types while only the staging tables are kept for this
            // instance. mapResultColumns thus runs a second time here, over all types.
            GetDatabaseStructure(TreatmentUnitResultAttribute.GetTypes(Assembly.GetCallingAssembly()).ToList(),_selectedProperties, out resultsDataset, out _resultTreatmentUnits,
                out _resultSiteData, out _resultStandObjectData, out _resultTreatmentUnitExternalData,
                out _resultForestDomains, out _resultUserDefinitions, out _resultControlCategories, out _resultParameters,
                out _mortalityDiameterClasses, out _mortalityDiameterSpecies, out _simulationTreatments, out _habitatSimulation, out _habitatSimulationModel, out _habitatSimulationResult);

            // The copy constructor passes true, so no schema changes are sent to the result
            // database.
            if (!skipInit)
            {
                _simulationManager.ResultDb.InitializeDatabase(resultsDataset, _resultTreatmentUnits,
                    _resultSiteData, _resultStandObjectData, _resultTreatmentUnitExternalData,
                    _resultForestDomains, _resultUserDefinitions, _resultControlCategories,
                    _resultParameters, _mortalityDiameterClasses, _mortalityDiameterSpecies, _simulationTreatments, _habitatSimulation, _habitatSimulationModel, _habitatSimulationResult);
            }
        }

        private void initializeProject()
        {
            IProject project = _simulationManager.Project;
            // The project must hold an AnalysisArea item; each area becomes one line "description
            // (guid)" in the area description.
            AnalysisArea areaDescriptor = (AnalysisArea)project.GetItem(typeof(AnalysisArea));

            _projectGuid = project.ProjectGuid;

            StringBuilder sb = new StringBuilder();
            bool first = true;

            foreach (Area area in areaDescriptor.Areas)
            {
                if (!first)
                {
                    sb.AppendLine();
                }
                else
                {
                    first = false;
                }

                sb.AppendFormat("{0} ({1})", area.Description, area.AreaGuid);
            }

            _areaDescription = sb.ToString();
            
            // Text comes out as "Project Name: P", a blank line, then per category a
            // "ControlCategory Name: X" line followed by its "  Type.Property: value" lines. The
            // first flag is reset per category so only lines after its first property start with a
            // line break.
            StringBuilder projectDescSb = new StringBuilder();
            projectDescSb.AppendFormat("Project Name: {0}", project.Name);
            projectDescSb.AppendLine();

            foreach (ControlCategory cc in project.GetItems(typeof (ControlCategory)))
            {
                first = true;
                projectDescSb.AppendLine();
                projectDescSb.AppendFormat("ControlCategory Name: {0}", cc.Name);
                projectDescSb.AppendLine();

                foreach (object controlTable in cc.ControlTables)
                {
                    foreach (PropertyInfo controlProp in ControlTableManager.GetSerializableProperties(controlTable.GetType(), true))
                    {
                        if (controlProp.PropertyType == typeof(Object)) continue;

                        if (!first)
                        {
                            projectDescSb.AppendLine();
                        }
                        else
                        {
                            first = false;
                        }

                        projectDescSb.AppendFormat("  {0}.{1}: {2}",
                                                   controlProp.DeclaringType.Name, controlProp.Name,
                                                   controlProp.GetValue(controlTable, null));
                    }
                }
            }

            _projectDescription = projectDescSb.ToString();
            _projectName = project.Name;

            // Fills the staging tables that SaveSimulationBase writes with the first save, each
            // row carrying _simulationGuid.
            fillControlCategoryAndParameterTables(project.GetItems(typeof(ControlCategory)));

            // Forest domains come from the template found by FindItem with the "Active" key.
            ForestDomainTemplate template = (ForestDomainTemplate)project.FindItem(typeof(ForestDomainTemplate), "Active", true);
            fillForestDomainTable(template.ForestDomains);

            // Mortality classes are stored only when the simulation stores
            // MortalityPerDiameterClassData and the default control category holds a dead wood
            // control table.
            if (_resultTypes.Contains(typeof(MortalityPerDiameterClassData)))
            {
                DeadWoodControlTable deadWoodControlTable = ControlCategory.GetDefault(project, ControlCategoryType.ControlCategory).GetControlTable<DeadWoodControlTable>();
                if (deadWoodControlTable != null)
                    fillMortalityTables(deadWoodControlTable.UserMortalityDefinition);
            }

            UserResultDefinition userResultDefition = project.GetItem<UserResultDefinition>();
            if (userResultDefition != null)
            {
                fillUserResultDefinedTable(userResultDefition);
            }
        }

        /// <summary>
        /// Skips properties marked Browsable(false). A SpeciesCollection property gets one column
        /// per species key, named "Prop_Species"; any other property gets a single column. Each
        /// column is registered as a Treatment-type result property under the upper-cased type
        /// name, and a repeated call without clearing fails on Add.
        /// </summary>
        private static void mapColumns(Type t, Dictionary<PropertyInfo, ColumnMapper> columnDictionary)
        {
            foreach (PropertyInfo p in t.GetProperties())
            {
                BrowsableAttribute b = (BrowsableAttribute)Attribute.GetCustomAttribute(p, typeof(BrowsableAttribute));
                if (b != null && !b.Browsable) continue;
                if (p.PropertyType == typeof(SpeciesCollection))
                {
                    SpeciesColumnMapper speciesColumnMapper = new SpeciesColumnMapper();
                    columnDictionary.Add(p, speciesColumnMapper);
                    foreach (SpeciesGroupCode speciesCode in SpeciesCollectionBase<Double>.Keys)
                    {
                        string propName = p.Name + "_" + speciesCode;
                        speciesColumnMapper[speciesCode] = propName;
                        mapResultProperty(t.Name.ToUpper(), propName, p, TreatmentUnitResultType.Treatment, speciesCode);
                    }
                }
                else
                {
                    // Creates the prefixed columns.
                    string propName = p.Name;
                    columnDictionary.Add(p, new SimpleColumnMapper(propName, p.PropertyType));
                    mapResultProperty(t.Name.ToUpper(), propName, p, TreatmentUnitResultType.Treatment, null);
                }
            }
        }

        /// <summary>
        /// Maps each result type's properties to column mappers and registers every generated
        /// column name as a ResultProperty. Types without TreatmentUnitResultAttribute throw
        /// ArgumentException. The arrays passed by ref must already be sized to resultTypes.Count,
        /// since only their slots are assigned.
        /// </summary>
        private static void mapResultColumns(IList<Type> resultTypes, ref ColumnMapper[][] beforeColumnMapper,
                                             ref ColumnMapper[][] treatmentColumnMapper,
                                             ref ColumnMapper[][] afterColumnMapper,
                                             ref PropertyInfo[][] resultProperties, ISet<String> selectedProperties = null)
        {
            for (int j = 0; j < resultTypes.Count; j++)
            {
                Type t = resultTypes[j];
                TreatmentUnitResultAttribute attribute = TreatmentUnitResultAttribute.GetAttribute(t);
                if (attribute == null)
                {
                    throw new ArgumentException("Results can only be saved for types that have a TreatmentUnitResultAttribute set");
                }

                // TreatmentResult types use one unsuffixed phase held in the treatment mappers.
                // Types with IncludeAfterInAllApplications use "_Before" and "_After" held in the
                // before and after mappers; the rest use "_Before" only. suffixesList[k] and
                // varColumnMapper[k] always describe the same phase.
                String[] suffixesList = attribute.TreatmentResult ? new[] {""} : (attribute.IncludeAfterInAllApplications ? new[] {"_" + TreatmentUnitResultType.Before, "_" + TreatmentUnitResultType.After} : new [] {"_" + TreatmentUnitResultType.Before});
                ColumnMapper[][][] varColumnMapper = attribute.TreatmentResult ? new[] { treatmentColumnMapper } : (attribute.IncludeAfterInAllApplications ? new[] { beforeColumnMapper, afterColumnMapper } : new[] { beforeColumnMapper });

                List<PropertyInfo> properties = new List<PropertyInfo>(TreatmentUnitResultAttribute.GetBrowsableProperties(t));
                // With a selection, keep each additional key property and every property whose
                // DbName is selected. The loop runs backwards so RemoveAt does not shift
                // properties not yet checked; a null selection keeps all browsable properties.
                if (selectedProperties != null)
                {
                    List<PropertyInfo> minimumSelection = TreatmentUnitResultAttribute.GetAdditionalKeyProperties(t);
                    for (int p = properties.Count - 1; p >= 0; p--)
                    {
                        PropertyInfo p1 = properties[p];
                        if (!minimumSelection.Contains(p1))
                        {
                            if (!selectedProperties.Contains(p1.DbName()))
                            {
                                properties.RemoveAt(p);
                            }
                        }
                    }
                }

                // Properties with SoftMandatoryProperty are taken from all public properties and
                // appended even when not selected, so their columns exist in every result table of
                // the type.
                ISet<PropertyInfo> softMandatoryProperties = getSoftMandatoryProperties(t);

                foreach (PropertyInfo softMandatory in softMandatoryProperties)
                {
                    if (!properties.Contains(softMandatory))
                        properties.Add(softMandatory);
                }

                resultProperties[j] = properties.ToArray();

                foreach (ColumnMapper[][] cmArr in varColumnMapper)
                {
                    // Create an array with a mapping for each property. The mapping is later responsible creating the necessary columns.
                    cmArr[j] = new ColumnMapper[resultProperties[j].Length];
                }

                for (int i = 0; i < resultProperties[j].Length; i++)
                {
                    PropertyInfo result = resultProperties[j][i];

                    for (int k = 0; k < suffixesList.Length; k++)
                    {
                        // Phase 0 of a non-treatment type is Before and phase 1 is After, matching
                        // the order of suffixesList.
                        TreatmentUnitResultType resultType = attribute.TreatmentResult ?  TreatmentUnitResultType.Treatment :  k == 0 ? TreatmentUnitResultType.Before : TreatmentUnitResultType.After;
                        if (result.PropertyType == typeof (SpeciesCollection))
                        {
                            SpeciesColumnMapper speciesColumnMapper = new SpeciesColumnMapper();
                            varColumnMapper[k][j][i] = speciesColumnMapper;
                            foreach (SpeciesGroupCode speciesCode in SpeciesCollectionBase<Double>.Keys)
                            {
                                string propertyDbName = result.DbName(speciesCode);
                                // Only selected species get a column name in the mapper. With Pine
                                // selected and before/after phases, the columns are
                                // "Volume_Pine_Before" and "Volume_Pine_After".
                                if (selectedProperties == null || selectedProperties.Contains(propertyDbName))
                                {
                                    string propertyColumnName = result.Name + "_" + speciesCode + suffixesList[k];
                                    speciesColumnMapper[speciesCode] = propertyColumnName;
                                    mapResultProperty(GetTableName(t), propertyColumnName, result, resultType, speciesCode);
                                }
                            }
                        }
                        else
                        {
                            string propName = result.Name + suffixesList[k];
                            varColumnMapper[k][j][i] = new SimpleColumnMapper(propName, result.PropertyType);
                            mapResultProperty(GetTableName(t), propName, result, resultType, null);
                        }
                    }
                }
            }

            // Replaces the process-wide legacy name lookup with one over the static mapping, so
            // every mapping run republishes all names registered so far.
            DbObjectLegacyNameLookupContainer.LookupObject = new DbObjectLegacyNameLookup(ColumnNamesToResultPropertyMapping);
        }

        private static ISet<PropertyInfo> getSoftMandatoryProperties(Type type)
        {
           // Matches on the attribute alone, regardless of browsability or selection.
           return new HashSet<PropertyInfo>(type.GetProperties().Where(
               p => p.GetAttribute<SoftMandatoryProperty>() != null));
        }

        private static void mapResultProperty(String tableName, String columnName, PropertyInfo pInfo,
                                              TreatmentUnitResultType tuResultType, SpeciesGroupCode? speciesGroupCode)
        {
            // Each entry carries zero or one species code; re-mapping the same table and column
            // replaces the earlier ResultProperty.
            List<SpeciesGroupCode> speciesGroupCodes = new List<SpeciesGroupCode>();
            if (speciesGroupCode != null) speciesGroupCodes.Add(speciesGroupCode.Value);
            ResultProperty property = new ResultProperty(pInfo, tuResultType, speciesGroupCodes);

            Dictionary<String, ResultProperty> tableDictionary;
            ColumnNamesToResultPropertyMapping.TryGetValue(tableName, out tableDictionary);

            if (tableDictionary == null)
            {
                tableDictionary = new Dictionary<string, ResultProperty>();
                ColumnNamesToResultPropertyMapping.Add(tableName, tableDictionary);
            }

            tableDictionary[columnName] = property;
        }

        private void notifySimulationChanged()
        {
            SimulationManager simManager = _simulationManager;
            if (simManager != null)
            {
                // Only an instance already in the manager's list is reset; one not yet inserted by
                // Save causes no notification.
                int simIndex = simManager.Simulations.IndexOf(this);
                if (simIndex >= 0)
                {
                    simManager.Simulations.ResetItem(simIndex);
                }
            }
        }

        private void saveResults(Guid treatmentUnitGuid, int alternativeNumber, TreatmentProgram treatmentProgram)
        {
            // Keep track of the results count at method start, used when reporting a failure.
            int[] originalCounts = new int[_results.Length];
            for (int i = 0; i < _results.Length; i++)
            {
                originalCounts[i] = _results[i].Count;
            }

            // Runs before copying so the TreatmentData objects already carry their derived
            // management system when their properties are written.
            fixTreatmentDataManagementSystem(treatmentProgram);
            // Period equals the index of the result in the program: a program with three results
            // gives periods 0, 1 and 2, each under a new ResultGuid from the manager.
            for (int resultNo = 0; resultNo < treatmentProgram.Results.Count; resultNo++)
            {
                long resultKey = _simulationManager.GetNextResultId();
                Result result = treatmentProgram.Results[resultNo];
                _results[0].AddRow();
                _results[0]["ResultGUID"] = resultKey;
                _results[0]["SimulationGuid"] = _simulationGuid;
                _results[0]["TreatmentUnitGUID"] = treatmentUnitGuid;
                _results[0]["Period"] = resultNo;
                _results[0]["AlternativeNo"] = alternativeNumber;
                _results[0]["Generation"] = result.Generation;
                _results[0]["TreatmentSystem"] = (int)treatmentProgram.TreatmentSystem;
                _results[0]["PeriodYear"] = result.Year;

                for (int i = 0; i < _resultTypes.Count; i++)
                {
                    Type t = _resultTypes[i];
                    PropertyInfo[] properties = _resultProperties[i];
                    ResultData data = _results[1 + i];
                    TreatmentUnitResultAttribute attrib = TreatmentUnitResultAttribute.GetAttribute(t);

                    // Single-result types are written only for period 0; every other type for each
                    // period.
                    if (!attrib.SingleResult || resultNo <= 0)
                    {
                        try
                        {
                            if (attrib.TreatmentResult)
                            {
                                object[] treatmentUnitResultList = result.Treatment(t);
                                ColumnMapper[] mapper = _treatmentColumnMapper[i];
                                if (treatmentUnitResultList != null)
                                {
                                    foreach (object TUNo in treatmentUnitResultList)
                                    {
                                        IEmptyResult empty = TUNo as IEmptyResult;
                                        // Entries marked empty that report SaveResult false are
                                        // skipped; a null entry still adds a row holding only its
                                        // ResultGuid.
                                        if (empty != null && !empty.SaveResult()) continue;

                                        data.AddRow();
                                        data["ResultGuid"] = resultKey;
                                        if (TUNo != null)
                                        {
                                            if (attrib.MultipleResultRows || attrib.ClassDistributedResultRows)
                                            {
                                                PropertyInfo rowProperty = t.GetProperty("RowNo");
                                                data["RowNo"] = rowProperty.GetValue(TUNo, null);
                                            }
                                            for (int y = 0; y < properties.Length; y++)
                                            {
                                                mapper[y].SetParameter(data, properties[y].GetValue(TUNo, null));
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                object[] treatmentUnitResultListBefore = result.Before(t);
                                ColumnMapper[] mapperBefore = _beforeColumnMapper[i];

                                object[] treatmentUnitResultListAfter = null;
                                ColumnMapper[] mapperAfter = null;
                                if (attrib.IncludeAfterInAllApplications)
                                {
                                    treatmentUnitResultListAfter = result.After(t);
                                    mapperAfter = _afterColumnMapper[i];
                                }

                                var i1 = 0;

                                // Before and after entries are paired by position, so the after
                                // list must have at least as many entries as the before list. A
                                // position where both are null writes no row; otherwise one row
                                // holds the before and after columns together.
                                foreach (object TUNo in treatmentUnitResultListBefore)
                                {
                                    object TUNoAfter = attrib.IncludeAfterInAllApplications ? treatmentUnitResultListAfter[i1++] : null;

                                    if (TUNo == null && TUNoAfter == null) continue;

                                    data.AddRow();
                                    data["ResultGuid"] = resultKey;

                                    for (int y = 0; y < properties.Length; y++)
                                    {
                                        PropertyInfo property = properties[y];

                                        if (TUNo != null)
                                        {
                                            mapperBefore[y].SetParameter(data, property.GetValue(TUNo, null));
                                        }

                                        if (TUNoAfter != null)
                                        {
                                            mapperAfter[y].SetParameter(data, property.GetValue(TUNoAfter, null));
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append("Failed to save data for type ").Append(t.ToString()).Append(", no of results for type now: ").Append(data.Count).Append(", no of results for type at method start: ").Append(originalCounts[1 + i]);
                            // Wraps the failure with the type and the row counts so it shows how
                            // far writing got; rows already added for this program are not
                            // removed.
                            throw new HeurekaModelErrorException(sb.ToString(), ex);
                        }
                    }
                }
            }
        }

        private void fixTreatmentDataManagementSystem(TreatmentProgram treatmentProgram)
        {
            // Bitmask of treatment flags that close a generation; a treatment sharing any bit with
            // it ends the current one.
            const int GenerationEndingTreatments = 16392;

            IList<GenerationData> generations = new List<GenerationData>();
            IList<TreatmentData> treatmentDatas = new List<TreatmentData>();


            int currentTreatmentDataStart = 0;
            bool anyTreatments = false;
            bool anySelection = false;

            // Delimit a generation. Sets the managmentsystem depending on generationcontent
            // since they all in this generation except CCFInitiationTreatment should end up having the
            // same ManagementSystem ( checkerboard / unspecified / evenaged )
            Action endGeneneration = () =>
            {
                TreatmentManagement managementSys = TreatmentManagement.Unmanaged;

                if (anySelection)
                {
                    managementSys = TreatmentManagement.Continuous;
                }
                else if (treatmentProgram.TreatmentSystem == TreatmentManagement.Checkerboard ||
                         treatmentProgram.TreatmentSystem == TreatmentManagement.NatureConservationManagement ||
                         treatmentProgram.TreatmentSystem == TreatmentManagement.Continuous)
                {
                    managementSys = treatmentProgram.TreatmentSystem;
                }
                else if (anyTreatments)
                {
                    managementSys = TreatmentManagement.EvenAged;
                }

                generations.Add(new GenerationData() { GenerationStart = currentTreatmentDataStart, GenerationEnd = treatmentDatas.Count - 1, ManagementSystem = managementSys });
                currentTreatmentDataStart = treatmentDatas.Count;
                anyTreatments = false;
                anySelection = false;
            };

            foreach (Result result in treatmentProgram.Results)
            {
                foreach (TreatmentData treatmentData in result.Treatment<TreatmentData>())
                {
                    // The treatment is added before the end check, so the generation-ending
                    // treatment belongs to the generation it closes.
                    treatmentDatas.Add(treatmentData);

                    // Keep track of the management for the generation

                    if (treatmentData.Treatment.HasFlag(TreatmentType.Selection))
                    {
                        anySelection = true;
                    }
                    else if (treatmentData.Treatment != TreatmentType.None)
                        anyTreatments = true;

                    if (((int)treatmentData.Treatment & GenerationEndingTreatments) > 0)
                    {
                        // End the generation...
                        endGeneneration();
                    }
                }
            }

            // There should be one final generation.
            if (treatmentDatas.Count > currentTreatmentDataStart)
            {
                endGeneneration();
            }

            foreach (GenerationData generation in generations)
            {
                for (int i = generation.GenerationStart; i <= generation.GenerationEnd; i++)
                {
                    // Sets the system on the TreatmentData objects held by the program's results
                    // themselves, since the list holds references to them.
                    treatmentDatas[i].ManagementSystem = generation.ManagementSystem;
                }
            }
        }

        private void saveSimulationTreatments(TreatmentProgram treatmentProgram, Guid treatmentUnitGuid, int alternativeNo)
        {
            foreach (TreatmentInfo treatmentInfo in treatmentProgram.Treatments)
            {
                var row = _simulationTreatments.NewRow();

                row["SimulationGuid"] = SimulationGuid;
                row["TreatmentUnitGuid"] = treatmentUnitGuid;
                row["AlternativeNo"] = alternativeNo;
                row["Period"] = treatmentInfo.Period;
                row["Year"] = treatmentInfo.Year;
                row["Treatment"] = treatmentInfo.Treatment;
                // Missing thinning intensity and regeneration species are stored as DBNull rather
                // than a value.
                row["ThinningIntensity"] = treatmentInfo.ThinningIntensity == null
                                               ? (object)DBNull.Value
                                               : treatmentInfo.ThinningIntensity.Value;
                row["RegenerationSpecies"] = treatmentInfo.RegenerationSpecies == null
                                                 ? (object)DBNull.Value
                                                 : treatmentInfo.RegenerationSpecies.Value;
                row["Enforced"] = treatmentInfo.EnforcedThinning;
                _simulationTreatments.Rows.Add(row);
            }
        }

        private void saveTreatmentUnit(TreatmentUnit treatmentUnit, Guid tUnitGuid)
        {
            DataRow dataRow = _resultTreatmentUnits.NewRow();

            dataRow["SimulationGuid"] = _simulationGuid;
            dataRow["TreatmentUnitGUID"] = tUnitGuid;

            foreach (KeyValuePair<PropertyInfo, ColumnMapper> mapper in TreatmentUnitColumnDictionary)
            {
                mapper.Value.SetParameter(dataRow, mapper.Key.GetValue(treatmentUnit, null));
            }
            _resultTreatmentUnits.Rows.Add(dataRow);

            // A stand object row is written only when the unit's stand object has a non-empty
            // guid; site data is written for every unit, external data only when present.
            if (!treatmentUnit.StandObjectData.Guid.Equals(Guid.Empty))
            {
                DataRow standObjectDataRow = _resultStandObjectData.NewRow();

                standObjectDataRow["SimulationGuid"] = _simulationGuid;
                standObjectDataRow["TreatmentUnitGUID"] = tUnitGuid;

                foreach (KeyValuePair<PropertyInfo, ColumnMapper> mapper in StandObjectDataColumnDictionary)
                {
                    mapper.Value.SetParameter(standObjectDataRow,
                                              mapper.Key.GetValue(treatmentUnit.StandObjectData, null));
                }
                _resultStandObjectData.Rows.Add(standObjectDataRow);
            }

            DataRow siteDataRow = _resultSiteData.NewRow();

            siteDataRow["SimulationGuid"] = _simulationGuid;
            siteDataRow["TreatmentUnitGUID"] = treatmentUnit.TreatmentUnitGuid;

            foreach (KeyValuePair<PropertyInfo, ColumnMapper> mapper in SiteDataColumnDictionary)
            {
                mapper.Value.SetParameter(siteDataRow,
                                          mapper.Key.GetValue(treatmentUnit.SiteData, null));
            }
            _resultSiteData.Rows.Add(siteDataRow);

            if (treatmentUnit.TreatmentUnitExternalData != null)
            {
                DataRow uDataRow = _resultTreatmentUnitExternalData.NewRow();
                uDataRow["SimulationGuid"] = _simulationGuid;
                uDataRow["TreatmentUnitGUID"] = treatmentUnit.TreatmentUnitGuid;

                foreach (KeyValuePair<PropertyInfo, ColumnMapper> mapper in ExternalDataColumnDictionary)
                {
                    mapper.Value.SetParameter(uDataRow, mapper.Key.GetValue(treatmentUnit.TreatmentUnitExternalData, null));
                }
                _resultTreatmentUnitExternalData.Rows.Add(uDataRow);
            }
        }

        private void clearResultsDataset()
        {
            // Empties every result table wrapper, including the RESULT main table at index 0.
            foreach (ResultData dataTable in _results)
            {
                dataTable.Clear();
            }
        }

        #endregion

        #region ISimulation Members

        public void Dispose()
        {
        }

        /// <summary>
        /// Gets the resulting targetDatabase
        /// </summary>
        public DBInfo TargetDatabase
        {
            get
            {
                return _simulationManager.ResultDb.DBInfo;
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        /// <summary>
        /// Gets the Forest Database associated with the result database.
        /// </summary>
        public DBInfo ForestDatabase
        {
            get { return _simulationManager.ForestDb.DBInfo; }
        }

        public string Description
        {
            get { return _description; }
            set { 
                // Only a real change notifies the list; unlike ChangeDescription this does not
                // write to the database.
                if ( _description != value )
                {
                    _description = value;
                    notifySimulationChanged();
                }
            }
        }
        public void ChangeDescription(string desc)
        {
            // Writes to the database only for saved simulations; otherwise the new text stays in
            // memory. Notifies the list even when the text is unchanged.
            if (_saved)
            {
                _simulationManager.ResultDb.UpdateSimulationDescription(this, desc);
            }

            _description = desc;
            notifySimulationChanged();
        }
        public MonteCarloType MonteCarloType { get; set; }
        public int MonteCarloIndex { get; set; }
        public Guid? ParentMonteCarloSimulationGuid { get; set; }
        [Browsable(false)]
        public Guid Guid { get { return _simulationGuid; } }

        public string DisplayName
        {
            // Monte Carlo children show their number divided by 10000 in integer arithmetic, so
            // 120003 shows as 12; other simulations show the number as is. An empty description
            // shows "Simulation".
            get { return (Description.Length > 0 ? Description : "Simulation") + " (" + (SimulationNo / (this.MonteCarloType == MonteCarloType.MonteCarloChild ? 10000 : 1)) + ") " + SimulationDate.ToShortDateString() + " " + SimulationDate.ToShortTimeString(); }
        }
        [Browsable(false)]
        public string ReportData { get { return _reportData; } }

        private void generateReportData()
        {
            // Does nothing without a project service or when report text already exists; with no
            // active project the report becomes an empty string.
            IProjectService service = Service<IProjectService>.Get();
            if (service != null)
            {
                IProject project = service.ActiveProject;
                if (_reportData == null)
                {
                    _reportData =
                        project != null ? SimulationReportWriter.GetReportData(this, project) : String.Empty;
                }
            }
        }

        public event ResultChangedEventHandler ResultChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Retrieves all optimizetions with optimization results.
        /// </summary>
        /// <returns></returns>
        public IList<IOptimization> GetOptimizations()
        {
            // Passes the ShowAllResults application setting through to the result database query.
            IList<IOptimization> ret =  _simulationManager.ResultDb.GetOptimizations(this, AppSettingsManager.Settings<GeneralAppSettings>().ShowAllResults);
            return ret;
        }
        public AnalysisArea AnalysisArea
        {
            get
            {
                // Built once, when a forest database is available, from the stored treatment
                // units. Rows whose second column does not parse as a Guid are skipped, and every
                // treatment unit in each returned area is marked selected.
                if (_analysisArea == null && ForestDatabase != null)
                {
                    _analysisArea = new AnalysisArea { ForestDb = ForestDatabase };
                    //Retrieve all employed areas within the selected group of treatment units.
                    ForestManager forestManager = _analysisArea.GetForestManager();
                    // First, get the treatmentunits
                    DataTable resultTuTable = GetTreatmentUnitData();
                    List<Guid> guids = new List<Guid>();
                    foreach (DataRow resultTuRow in resultTuTable.Rows)
                    {
                        try
                        {
                            guids.Add(new Guid(resultTuRow[1].ToString()));
                        }
                        catch (Exception) { }
                    }
                    // Then map the treatment units to areas
                    Dictionary<Area, TreatmentUnitCollection> areaDic = forestManager.GetTreatmentUnits(guids, 1);
                    List<Area> areas = new List<Area>();
                    foreach (KeyValuePair<Area, TreatmentUnitCollection> areaData in areaDic)
                    {
                        Area currentArea = areaData.Key;
                        currentArea.TreatmentUnits = areaData.Value;
                        areas.Add(currentArea);
                        foreach (TreatmentUnit tu in areaData.Value)
                        {
                            currentArea.SelectTreatmentUnit(tu.TreatmentUnitGuid);
                        }
                    }
                    _analysisArea.AddAreas(areas);
                }
                return _analysisArea;
            }
            set
            {
                _analysisArea = value;
            }
        }

        /// <summary>
        /// Deletes this simulation and associated objects such as a MonteCarloSimulationContainer
        /// </summary>
        public void Delete()
        {
            // Runs the deleter built by GetDeleter, so the manager is also told about
            // optimizations removed with the simulation.
            this.GetDeleter().DoWork();
        }

        /// <summary>
        /// Saves the simulation to the persistent db
        /// </summary>
        public void Save()
        {
            try
            {
                if (!_saved)
                {
                    // The optimization header is written before the simulation data, which
                    // includes the buffered optimization result rows.
                    if (_optimizationGuid != null)
                    {
                        _simulationManager.ResultDb.SaveOptimizationFromSimulation(this, _optimizationGuid.Value, _optimizationName);
                    }

                    // Writes the base rows only if no SavePartial already did, so a simulation
                    // flushed during generation doesn't get them twice.
                    if (_firstPartialSave)
                    {
                        _simulationManager.ResultDb.SaveSimulationBase(this, _resultForestDomains, _resultUserDefinitions,
                            _resultControlCategories, _resultParameters,
                            _mortalityDiameterClasses, _mortalityDiameterSpecies);
                        _firstPartialSave = false;
                    }

                    _simulationManager.ResultDb.SaveSimulationData(this, _results, _resultTreatmentUnits, _resultSiteData,
                        _resultStandObjectData, _resultTreatmentUnitExternalData, _optimizationTable,
                        _simulationTreatments);

                    // Marked saved before the list update and the report, so a failure in those
                    // steps still leaves the instance saved.
                    _saved = true;
                    if (MonteCarloType != MonteCarloType.MonteCarloChild)
                    {
                        // Monte Carlo children are not added to the manager's list. For others,
                        // AllowNew is switched with list events turned off, so only the Insert at
                        // index 0 raises a list change.
                        _simulationManager.Simulations.RaiseListChangedEvents = false;

                        // This is our special ...
                        _simulationManager.Simulations.AllowNew = true;
                        _simulationManager.Simulations.RaiseListChangedEvents = true;

                        _simulationManager.Simulations.Insert(0, this);

                        _simulationManager.Simulations.RaiseListChangedEvents = false;
                        _simulationManager.Simulations.AllowNew = false;
                        _simulationManager.Simulations.RaiseListChangedEvents = true;
                        // ... hack, and this again.
                        _simulationManager.notifyResultChanged(ResultChangeType.ResultAdded, this.Guid);
                        // Runs after _firstPartialSave has been cleared, so the report is
                        // generated and stored rather than skipped.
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
                // With a SaveCompleted handler, the exception is passed in its event args instead
                // of being thrown.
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
                // Clears the staging tables and the cached analysis area whether or not saving
                // succeeded; a second Save on a saved instance writes nothing but still raises
                // SaveCompleted.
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

        /// <summary>
        /// updates the simulation report for the database
        /// </summary>
        public void SaveSimulationReport()
        {
            // Skipped until the base rows exist; stored simulations start with the flag false, so
            // they always update.
            if (_firstPartialSave) return;
            generateReportData();
            _simulationManager.ResultDb.UpdateSimulationReport(this, _reportData);
        }

        public IList<UserMortalityResultClass> GetMortalityClasses()
        {
            List<UserMortalityResultClass> ret = new List<UserMortalityResultClass>();

            // Groups stored species codes by definition index, so definition 3 with species 1 and
            // 5 gives {3: [1, 5]}.
            var rowsSp = SimulationManager.ResultDb.GetDataTable(String.Format("select * from USERMORTALITYSPECIES where SimulationGuid = '{0}'" , this.SimulationGuid)).Rows;
            Dictionary<int, IList<int>> dicSp = new Dictionary<int, IList<int>>();
            foreach(DataRow row in rowsSp)
            {
                IList<int> l;
                if (!dicSp.TryGetValue((int)row["DefIndex"], out l))
                {
                    l = dicSp[(int)row["DefIndex"]] = new List<int>();
                }
                l.Add((int)row["Species"]);
            }
            var rows = SimulationManager.ResultDb.GetDataTable(String.Format("select * from USERMORTALITYDEFINITION where SimulationGuid = '{0}'" , this.SimulationGuid)).Rows;
            foreach (DataRow row in rows)
            {
                var rowNo = (int)row["RowNo"];
                var defIndex = (int)row["DefIndex"];
                var useSpGrp = (bool)row["UseSpeciesGroups"];
                var min = (int)row["MinDiameter"];
                var max = (int)row["MaxDiameter"];

                // Definition rows without species are left out; each remaining row becomes one
                // class whose integer codes are cast to group or species codes according to its
                // UseSpeciesGroups flag.
                if (dicSp.ContainsKey(defIndex))
                {
                    if (useSpGrp)
                    {
                        List<SpeciesGroupCode> spLst = new List<SpeciesGroupCode>(dicSp[defIndex].Select(spInt => (SpeciesGroupCode) spInt));
                        ret.Add(new UserMortalityResultClass(spLst, new MinMaxInt32(min, max), rowNo));
                    }
                    else
                    {
                        List<SpeciesCode> spLst = new List<SpeciesCode>(dicSp[defIndex].Select(spInt => (SpeciesCode) spInt));
                        ret.Add(new UserMortalityResultClass(spLst, new MinMaxInt32(min, max), rowNo));
                    }
                }
            }

            return ret;
        }

        #endregion

        /// <summary>
        /// Creates an unsaved copy with a new guid and number that can take treatment programs, as
        /// _saved starts false and _firstPartialSave true. initializeProject later replaces the
        /// empty project name, description and area description with the current project's values.
        /// The analysis area is shared with the source.
        /// </summary>
        public Simulation(Simulation sim, int newSimNo)
        {
            _simulationManager = sim._simulationManager;
            _projectGuid = sim._projectGuid;
            _simulationGuid = Guid.NewGuid();
            _simulationNo = newSimNo;
            _simulationDate = sim._simulationDate;
            _simulationType = sim._simulationType;
            _projectName = String.Empty;
            _description = String.Empty;
            _projectDescription = String.Empty;
            _areaDescription = String.Empty;
            _startYear = sim._startYear;
            _referenceYear = sim._referenceYear;
            _planningPeriods = sim._planningPeriods;
            _discountRate = sim._discountRate;
            _periodMidth = sim._periodMidth;
            _reportData = String.Empty;
            _randomSeed = sim._randomSeed;
            _assignmentRandomSeed = sim.AssignmentRandomSeed;
            _analysisArea = sim._analysisArea;

            _resultTypes = CloneHelper.Clone(sim._resultTypes);
            _beforeColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _treatmentColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _afterColumnMapper = new ColumnMapper[_resultTypes.Count][];
            _resultProperties = new PropertyInfo[_resultTypes.Count][];
            _selectedProperties = CloneHelper.Clone(sim._selectedProperties as HashSet<string>);
            _alternativeNumbers = new Dictionary<Guid, int>();

            // Passes true so no schema changes are sent to the database; the copy's staging tables
            // and mappers are still built.
            initializeDatabase(true);
            initializeProject();
        }

        /// <summary>
        /// Holds an inclusive index range into the flattened treatment list and the management
        /// system to assign to every treatment in that range.
        /// </summary>
        private class GenerationData
        {
            public int GenerationStart;
            public int GenerationEnd;
            public TreatmentManagement ManagementSystem;
        }
    }
}
