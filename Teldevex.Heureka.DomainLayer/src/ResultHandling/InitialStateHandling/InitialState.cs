/*
 * Collects the starting state of each treatment program as in-memory entity rows and hands them to
 * the result database in batches. The constructor scans Teldevex assemblies for qualifying result
 * types and builds property-to-column mappers once. SaveTreatmentProgram then works under a lock.
 * It turns the treatment unit, its site data, its prediction units and each Result into entity
 * rows using those mappers. When the first result table passes 10,000 rows, SavePartial flushes
 * it; Save flushes the remainder and reports the outcome through SaveCompleted. Every save or
 * delete path empties all buffers afterwards, so a buffered row is handed to SaveSimulation at
 * most once.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.EcosystemServices;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.Statistics;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;

public partial class InitialState : ISimulation, IResultHeader
{
    // Lookup table linking domain model result types to their DB entity representations.
    private static readonly IReadOnlyDictionary<Type, Type> DomainToEntityMap = new Dictionary<Type, Type>
    {
        { typeof(StatisticsData),          typeof(InitialState_StatisticsData)        },
        { typeof(RecreationData),          typeof(InitialState_RecreationData)        },
        { typeof(DomainLayer.ProductionModel.EvenAgedData), typeof(InitialState_EvenAgedData) },
        { typeof(DomainLayer.LandUse.LandUseData),          typeof(InitialState_LandUseData) },
        { typeof(DamageRiskData),                           typeof(InitialState_DamageRiskData) },
        { typeof(ForestData),                               typeof(InitialState_ForestData) },
        { typeof(SpeciesData),                              typeof(InitialState_SpeciesData) },
        { typeof(DeadWoodModel.DeadWoodData),               typeof(InitialState_DeadWoodData) },
        { typeof(CarbonAndNitrogen.CarbonAndNitrogenData),  typeof(InitialState_CarbonAndNitrogenData) },
        { typeof(Biomass.BiomassData),                      typeof(InitialState_BiomassData) },
    };

    /// <summary>
    /// Copied on construction and on every set, so later changes to the caller's sequence do not
    /// change the stored selection.
    /// </summary>
    private IList<Guid> _treatmentUnitGuids;
    private readonly InitialStateManager
        _initialStateManager; // The InitialStateManager holds both an instance containing result data
    // and a one containing one-time input data. Results should be saved to the
    // former!
    private readonly Dictionary<PropertyInfo, ColumnMapper> _beforeColumnDictionary = new();
    /// <summary>
    /// Like _beforeColumnDictionary, this is keyed by properties of the scanned result types. Types
    /// flagged TreatmentResult have their properties here, and all other types go in the before
    /// dictionary. The row builders look properties up in whichever one matches.
    /// </summary>
    private readonly Dictionary<PropertyInfo, ColumnMapper> _treatmentColumnDictionary = new();
    /// <summary>
    /// Filled from the public properties of TreatmentUnit and used for the single treatment unit
    /// row per program.
    /// </summary>
    private readonly Dictionary<PropertyInfo, ColumnMapper> _treatmentUnitColumnDictionary = new();
    /// <summary>
    /// Maps SiteData properties for the one site data row written per treatment unit.
    /// </summary>
    private readonly Dictionary<PropertyInfo, ColumnMapper> _nonResultColumnDictionary = new();
    /// <summary>
    /// Holds both SiteData and AggregatedValues properties; saveTreatmentUnit picks the source
    /// object for each key by its DeclaringType.
    /// </summary>
    private readonly Dictionary<PropertyInfo, ColumnMapper> _predictionUnitColumnDictionary = new();

    // All result types declared in the domain model, used during column mapping and table creation.
    private readonly List<Type> _resultTypes = new();

    // Result rows buffered in memory before being bulk-inserted into the database.
    // Key = DB entity type, value = list of rows for that table.
    private readonly IReadOnlyDictionary<Type, IList> _periodicWiseResultTables =
        new Dictionary<Type, IList>
        {
            { typeof(InitialState_StatisticsData),        new List<InitialState_StatisticsData>() },
            { typeof(InitialState_RecreationData),        new List<InitialState_RecreationData>() },
            { typeof(InitialState_EvenAgedData),          new List<InitialState_EvenAgedData>() },
            { typeof(InitialState_LandUseData),           new List<InitialState_LandUseData>() },
            { typeof(InitialState_DamageRiskData),        new List<InitialState_DamageRiskData>() },
            { typeof(InitialState_ForestData),            new List<InitialState_ForestData>() },
            { typeof(InitialState_SpeciesData),           new List<InitialState_SpeciesData>() },
            { typeof(InitialState_DeadWoodData),          new List<InitialState_DeadWoodData>() },
            { typeof(InitialState_CarbonAndNitrogenData), new List<InitialState_CarbonAndNitrogenData>() },
            { typeof(InitialState_BiomassData),           new List<InitialState_BiomassData>() },
        };

    /// <summary>
    /// Non-periodic rows built by saveTreatmentUnit: one treatment unit row and one site data row
    /// per program, plus one row per prediction unit. They are flushed and cleared together with
    /// the result tables.
    /// </summary>
    private readonly List<InitialState_PredictionUnit> _resultPredictionUnitsEntities = new();
    private readonly List<InitialState_SiteData> _resultSiteDataEntities = new();
    private readonly List<InitialState_TreatmentUnit> _resultTreatmentUnitEntities = new();

    // Guards all mutations to the tables above when saving from multiple threads.
    private readonly object _lock = new();

    // Cached list of result types collected by scanning loaded assemblies.
    // Populated once on the first call to GetResultTypes() and reused thereafter.
    private static List<Type>? _cachedResultTypes = null;
    /// <summary>
    /// Static, unlike _lock, because the cache it guards is shared by all instances.
    /// </summary>
    private static readonly object _cacheLock = new();

    #region Constructors

    /// <summary>
    /// Validates before any field is set. The result types are copied into _resultTypes, so the
    /// shared cached list is not exposed through this instance. initializeDatabase must run after
    /// that copy because it maps columns for exactly those types.
    /// </summary>
    public InitialState(InitialStateManager initialStateManager, IEnumerable<Guid> treatmentUnitGuids)
    {
        if (initialStateManager == null)
        {
            throw new ArgumentNullException(nameof(initialStateManager));
        }

        // A null AnalysisArea is reported as ArgumentOutOfRangeException on the manager argument;
        // GetDeleter and the AnalysisArea property read it.
        if (initialStateManager.AnalysisArea == null)
        {
            throw new ArgumentOutOfRangeException(nameof(initialStateManager),
                "Analysis area can't be null");
        }

        _initialStateManager = initialStateManager;
        _treatmentUnitGuids = new List<Guid>(treatmentUnitGuids);

        _resultTypes.Clear();
        _resultTypes.AddRange(GetResultTypes());
        initializeDatabase();
    }
    #endregion Constructors

    public event EventHandler<ExceptionEventArgs>? SaveCompleted;

    /// <summary>
    /// Returns a fresh read-only copy on each get, so callers can neither change _resultTypes nor
    /// see later changes to it.
    /// </summary>
    public ReadOnlyCollection<Type> ResultTypes
    {
        get
        {
            var list = new List<Type>();
            list.AddRange(_resultTypes);
            return list.AsReadOnly();
        }
    }

    /// <summary>
    /// The initial state saves every result type whole, so no property is picked out (callers
    /// then go by ResultTypes).
    /// </summary>
    public ISet<string> SelectedProperties => new HashSet<string>();

    public InitialStateManager InitialStateManager => _initialStateManager;

    /// <summary>
    /// For the InitialState, this selection will not truly be
    /// persisted across sessions, in that it will only indicate
    /// which treatment units should be handled
    /// in the results listing.
    /// </summary>
    public IEnumerable<Guid> TreatmentUnitGuids
    {
        get => _treatmentUnitGuids;
        set => _treatmentUnitGuids = new List<Guid>(value);
    }

    /// <summary>
    /// Irrelevant
    /// </summary>
    public bool NativeToProject
    {
        // Always reports true; assigned values are discarded.
        get { return true; } set { }
    }

    public MonteCarloType MonteCarloType => MonteCarloType.RegularSimulation;

    public int MonteCarloIndex => 0;

    /// <summary>
    /// Handlers receive the caller's own CancelEventArgs instance, so a Cancel flag set by a
    /// handler is visible to the caller once this returns.
    /// </summary>
    internal void OnTreatmentProgramSaved(System.ComponentModel.CancelEventArgs e)
    {
        ResultsSaved?.Invoke(this, e);
    }

    public event System.ComponentModel.CancelEventHandler? ResultsSaved;

    /// <summary>
    /// Flush used mid-run by SaveTreatmentProgram. The finally block empties every buffer even when
    /// SaveSimulation throws, so those rows are dropped and the exception reaches the caller.
    /// Unlike Save, this does not raise SaveCompleted.
    /// </summary>
    public void SavePartial()
    {
        try
        {
            _initialStateManager.ResultDb.SaveSimulation(this, _periodicWiseResultTables,
                _resultSiteDataEntities,
                _resultPredictionUnitsEntities, _resultTreatmentUnitEntities);
        }
        finally
        {
            clearResultsDataset();
            _resultTreatmentUnitEntities.Clear();
            _resultPredictionUnitsEntities.Clear();
            _resultSiteDataEntities.Clear();
        }
    }

    public ResultReader GetResultReader()
    {
        return new InitialStateReader(this);
    }

    /// <summary>
    /// The deleter receives the analysis area's ForestDb and the current TreatmentUnitGuids list.
    /// </summary>
    public InitialStateDeleter GetDeleter()
    {
        return new InitialStateDeleter(_initialStateManager.AnalysisArea.ForestDb,
            TreatmentUnitGuids);
    }

    /// <summary>
    /// Scans all TELDEVEX-referenced assemblies for result types that should be included in the initial
    /// state. Results are cached in <see cref="_cachedResultTypes"/> after the first call.
    /// </summary>
    internal static List<Type> GetResultTypes()
    {
        // The whole scan runs under the lock, so concurrent first calls scan only once, and every
        // caller receives the same cached list instance.
        lock (_cacheLock)
        {
            if (_cachedResultTypes != null)
            {
                return _cachedResultTypes;
            }

            // The parts are built into one program assembly, this one, whatever its name: its result
            // types come first; other assemblies are scanned as before.
            var resultTypes = getValidResultTypes(typeof(InitialState).Assembly).ToList();
            // Falls back to the calling assembly when GetEntryAssembly returns null, as it does
            // when no managed entry assembly exists.
            var entryAssembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            // The entry assembly's own name is added because GetReferencedAssemblies lists only
            // its dependencies.
            foreach (var assemblyName in entryAssembly.GetReferencedAssemblies()
                         .Union(new[] { entryAssembly.GetName() }))
            {
                // ToUpper makes the prefix check case-insensitive; assemblies whose names fail it
                // are never loaded or scanned.
                if (assemblyName.FullName.ToUpper().StartsWith("TELDEVEX"))
                {
                    foreach (var type in getValidResultTypes(Assembly.Load(assemblyName.FullName)).Except(resultTypes).ToList())
                    {
                        resultTypes.Add(type);
                    }
                }
            }

            _cachedResultTypes = resultTypes;
            return _cachedResultTypes;
        }
    }

    private static IEnumerable<Type> getValidResultTypes(Assembly asm)
    {
        foreach (var type in asm.GetTypes())
        {
            var attr = type.GetCustomAttribute<TreatmentUnitResultAttribute>();
            // A type qualifies only when it carries TreatmentUnitResultAttribute with
            // IncludeInInitialState and UserSelectable true and ClassDistributedResultRows false;
            // types without the attribute are skipped.
            if (attr != null && attr.IncludeInInitialState && !attr.ClassDistributedResultRows &&
                attr.UserSelectable)
            {
                yield return type;
            }
        }
    }

    /// <summary>
    /// Maps each result property's to <see cref="ColumnMapper" /> to translate it into columns in the database model.
    /// <see cref="_beforeColumnDictionary" /> is for result data obtained before a treatment,
    /// <see cref="_treatmentColumnDictionary" /> is for treatment results
    /// </summary>
    private void initializeDatabase()
    {
        // Each result type adds its browsable properties to the before or treatment dictionary.
        // mapResultColumns throws for a type without TreatmentUnitResultAttribute, which
        // getValidResultTypes already excludes.
        foreach (var type in _resultTypes)
        {
            mapResultColumns(type, _beforeColumnDictionary, _treatmentColumnDictionary);
        }

        mapColumns(typeof(SiteData), _nonResultColumnDictionary);
        // SiteData is mapped a second time into the prediction unit dictionary, which also takes
        // the AggregatedValues columns.
        mapColumns(typeof(SiteData), _predictionUnitColumnDictionary);
        mapColumns(typeof(TreeCollection.AggregatedValues), _predictionUnitColumnDictionary);
        mapColumns(typeof(TreatmentUnit), _treatmentUnitColumnDictionary);
    }

    private void saveResults(Guid treatmentUnitGuid, TreatmentProgram treatmentProgram)
    {
        // For every Result, each scanned type is routed to its entity table. A type missing from
        // DomainToEntityMap, or whose entity has no buffer, is skipped silently, so a new result
        // type needs both maps extended before its rows are stored.
        foreach (var result in treatmentProgram.Results)
        {
            foreach (var type in _resultTypes)
            {
                if (DomainToEntityMap.TryGetValue(type, out var tableType) &&
                    _periodicWiseResultTables.TryGetValue(tableType, out var table))
                {
                    // TreatmentResult decides both which dictionary mapResultColumns filled and
                    // which Result accessor is read here, so the two stay in step.
                    if (TreatmentUnitResultAttribute.GetAttribute(type).TreatmentResult)
                        createTreatmentEntries(treatmentUnitGuid, result, type, tableType, table);
                    else
                        createNonTreatmentEntries(treatmentUnitGuid, result, type, tableType, table);
                }
            }
        }
    }

    /// <summary>
    /// Writes one row per non-null value from r.Before(t). The entity type must expose a public
    /// instance TreatmentUnitGuid property, or the null-forgiving GetProperty result causes a
    /// NullReferenceException. Each browsable property of t must be a key in
    /// _beforeColumnDictionary, which holds because mapResultColumns used the same
    /// GetBrowsableProperties list.
    /// </summary>
    private void createNonTreatmentEntries(Guid treatmentUnitGuid, Result r, Type t,
        Type tableEntityType, IList table)
    {
        foreach (var result in r.Before(t))
        {
            if (result != null)
            {
                var entry = Activator.CreateInstance(tableEntityType);
                entry.GetType().GetProperty("TreatmentUnitGuid", BindingFlags.Instance | BindingFlags.Public)!
                    .SetValue(entry, treatmentUnitGuid);
                foreach (var propInfo in TreatmentUnitResultAttribute.GetBrowsableProperties(t))
                {
                    _beforeColumnDictionary[propInfo].SetParameter(entry, propInfo.GetValue(result),
                        null);
                }

                table.Add(entry);
            }
        }
    }

    private void createTreatmentEntries(Guid treatmentUnitGuid, Result result, Type tableType,
        Type tableEntityType, IList table)
    {
        var treatmentResults = result.Treatment(tableType);
        // A null from Treatment means this result has no treatment rows; an empty sequence has the
        // same effect.
        if (treatmentResults == null)
        {
            return;
        }

        foreach (var r in treatmentResults)
        {
            if (r != null)
            {
                var entry = Activator.CreateInstance(tableEntityType);
                entry.GetType().GetProperty("TreatmentUnitGuid", BindingFlags.Instance | BindingFlags.Public)!
                    .SetValue(entry, treatmentUnitGuid);
                // Same key rule as for before rows, but against _treatmentColumnDictionary; a
                // missing property key throws KeyNotFoundException.
                foreach (var propInfo in TreatmentUnitResultAttribute.GetBrowsableProperties(
                             tableType))
                {
                    _treatmentColumnDictionary[propInfo].SetParameter(entry, propInfo.GetValue(r),
                        null);
                }

                table.Add(entry);
            }
        }
    }

    /// <summary>
    /// Every row built here carries the treatment unit's GUID, which links the unit, its site data
    /// and its prediction units to the result rows saved for the same unit.
    /// </summary>
    private void saveTreatmentUnit(TreatmentUnit treatmentUnit)
    {
        var t = new InitialState_TreatmentUnit();
        t.TreatmentUnitGuid = treatmentUnit.TreatmentUnitGuid;
        foreach (var columnProperty in _treatmentUnitColumnDictionary)
        {
            columnProperty.Value.SetParameter(t, columnProperty.Key.GetValue(treatmentUnit), null);
        }

        _resultTreatmentUnitEntities.Add(t);

        var s = new InitialState_SiteData();
        s.TreatmentUnitGuid = treatmentUnit.TreatmentUnitGuid;
        foreach (var columnProperty in _nonResultColumnDictionary)
        {
            columnProperty.Value.SetParameter(s,
                columnProperty.Key.GetValue(treatmentUnit.SiteData), null);
        }

        _resultSiteDataEntities.Add(s);

        foreach (var predictionUnit in treatmentUnit.PredictionUnits)
        {
            var p = new InitialState_PredictionUnit
            {
                TreatmentUnitGuid = treatmentUnit.TreatmentUnitGuid,
                PredictionUnitGuid = predictionUnit.PredictionUnitGuid,
                PredictionUnit = predictionUnit.SiteData.Description
            };

            foreach (var columnProperty in _predictionUnitColumnDictionary)
            {
                // Properties declared on SiteData read from the prediction unit's SiteData, and
                // all others from Trees.Before. So a SiteData property and an AggregatedValues
                // property share one dictionary but come from different objects.
                var o = columnProperty.Key.DeclaringType == typeof(SiteData)
                    ? (object)predictionUnit.SiteData
                    : predictionUnit.Trees.Before;

                columnProperty.Value.SetParameter(p, columnProperty.Key.GetValue(o), null);
            }

            _resultPredictionUnitsEntities.Add(p);
        }
    }

    /// <summary>
    /// Empties only the periodic result tables; each caller clears the three non-result lists
    /// itself.
    /// </summary>
    private void clearResultsDataset()
    {
        foreach (var table in _periodicWiseResultTables.Values)
        {
            table.Clear();
        }
    }

    private static void mapColumns(Type t,
        Dictionary<PropertyInfo, ColumnMapper> columnDictionary)
    {
        foreach (var prop in t.GetProperties())
        {
            var declaredAsBrowsable =
                ((BrowsableAttribute?)Attribute.GetCustomAttribute(prop,
                    typeof(BrowsableAttribute)))
                ?.Browsable;
            // Only an explicit Browsable(false) excludes a property; a property without
            // BrowsableAttribute is mapped like Browsable(true).
            if (declaredAsBrowsable.HasValue && !declaredAsBrowsable.GetValueOrDefault())
            {
                continue;
            }

            var mapper = getColumnMapper(prop);
            columnDictionary.Add(prop, mapper);
        }
    }

    /// <summary>
    /// A SpeciesCollection property expands to one column per species key, named property_key:
    /// property Volume with key k becomes column Volume_k. Any other property maps to a single
    /// column with the property's own name and type.
    /// </summary>
    private static ColumnMapper getColumnMapper(PropertyInfo pInfo)
    {
        if (pInfo.PropertyType == typeof(SpeciesCollection))
        {
            var sMapper = new SpeciesColumnMapper();
            foreach (var sKey in SpeciesCollectionBase<double>.Keys)
            {
                var colName = pInfo.Name + "_" + sKey;
                sMapper[sKey] = colName;
            }

            return sMapper;
        }

        return new SimpleColumnMapper(pInfo.Name, pInfo.PropertyType);
    }

    private static void mapResultColumns(Type t,
        Dictionary<PropertyInfo, ColumnMapper> beforeColumnDictionary,
        Dictionary<PropertyInfo, ColumnMapper> treatmentColumnDictionary)
    {
        var attribute = TreatmentUnitResultAttribute.GetAttribute(t);
        if (attribute == null)
        {
            throw new ArgumentException(
                $"Results can only be saved for types that have a {nameof(TreatmentUnitResultAttribute)} set");
        }

        // suffixes holds one empty string, and dictionaries holds one entry picked by
        // TreatmentResult. The inner loop therefore runs once per property, and column names carry
        // no suffix: property Height maps to column Height.
        var suffixes = new[] { "" };
        var dictionaries = attribute.TreatmentResult
            ? new[] { treatmentColumnDictionary }
            : new[] { beforeColumnDictionary };
        foreach (var pInfo in TreatmentUnitResultAttribute.GetBrowsableProperties(t))
        {
            for (var columnDictIndex = 0; columnDictIndex < suffixes.Length; columnDictIndex++)
            {
                if (pInfo.PropertyType == typeof(SpeciesCollection))
                {
                    var sMapper = new SpeciesColumnMapper();
                    // The mapper is stored before its keys are filled; the dictionary holds the
                    // same object, so it ends up with all the species column names.
                    dictionaries[columnDictIndex].Add(pInfo, sMapper);
                    foreach (var sKey in SpeciesCollectionBase<double>.Keys)
                    {
                        var colName = pInfo.Name + "_" + sKey + suffixes[columnDictIndex];
                        sMapper[sKey] = colName;
                    }
                }
                else
                {
                    var columnName = pInfo.Name + suffixes[columnDictIndex];
                    dictionaries[columnDictIndex]
                        .Add(pInfo, new SimpleColumnMapper(columnName, pInfo.PropertyType));
                }
            }
        }
    }

    #region IResultHeader implementation

    public Guid ProjectGuid => _initialStateManager.Project.ProjectGuid;

    public DBInfo TargetDatabase => _initialStateManager.ResultDb.DbInfo;

    public SimulationType SimulationType => SimulationType.InitialState;

    /// <summary>
    /// SimulationNo is always 0, CreateDate is DateTime.MinValue, and Description, and with it
    /// DisplayName, is empty.
    /// </summary>
    public int SimulationNo => 0;

    [ReadOnly(true)] public DateTime CreateDate => DateTime.MinValue;

    public string Description => string.Empty;

    public Guid Guid => throw new Exception("The method or operation is not implemented.");
    private event ResultChangedEventHandler? resultChangedEvent;

    /// <summary>
    /// Explicit interface event: subscribers can attach only through IResultHeader and are stored
    /// in resultChangedEvent.
    /// </summary>
    event ResultChangedEventHandler? IResultHeader.ResultChanged
    {
        add => resultChangedEvent += value;
        remove => resultChangedEvent -= value;
    }

    public string DisplayName => Description;

    public AnalysisArea AnalysisArea => _initialStateManager.AnalysisArea;

    #endregion IResultHeader implementation

    #region ISimulation implementation

    /// <summary>
    /// Final flush. Success raises SaveCompleted with empty ExceptionEventArgs. A failure goes to
    /// SaveCompleted subscribers instead of being thrown, and is rethrown only when nobody listens.
    /// Buffers are cleared in every case, so failed rows are not retried on a later Save.
    /// </summary>
    public void Save()
    {
        try
        {
            _initialStateManager.ResultDb.SaveSimulation(this, _periodicWiseResultTables,
                _resultSiteDataEntities,
                _resultPredictionUnitsEntities, _resultTreatmentUnitEntities);
            SaveCompleted?.Invoke(this, new ExceptionEventArgs());
        }
        catch (Exception e)
        {
            if (SaveCompleted != null)
            {
                SaveCompleted(this, new ExceptionEventArgs(e));
            }
            else
            {
                throw;
            }
        }
        finally
        {
            clearResultsDataset();
            _resultSiteDataEntities.Clear();
            _resultPredictionUnitsEntities.Clear();
            _resultTreatmentUnitEntities.Clear();
        }
    }

    /// <summary>
    /// The deleter runs first; if DoWork throws, the buffers stay intact because the clearing below
    /// is not in a finally block.
    /// </summary>
    public void Delete()
    {
        GetDeleter().DoWork();
        clearResultsDataset();
        _resultSiteDataEntities.Clear();
        _resultPredictionUnitsEntities.Clear();
        _resultTreatmentUnitEntities.Clear();
    }

    /// <summary>
    /// Saves the relevant parts of a treatmentprogram
    /// </summary>
    /// <param name="treatmentProgram"></param>
    public void SaveTreatmentProgram(TreatmentProgram treatmentProgram)
    {
        // Compared only with the row count of the first table in the result dictionary. At 10,000
        // rows nothing happens, and the program that brings it to 10,001 or more triggers
        // SavePartial while the lock is still held.
        const int
            maximalRowCount =
                10_000;

        // Holding _lock for the whole step keeps one program's rows together, so a flush started
        // here cannot interleave with another thread's appends through this method.
        lock (_lock)
        {
            // saveTreatmentUnit reads treatmentProgram.TreatmentUnit, so it runs before
            // FreeTreatmentUnit; saveResults needs only TreatmentUnitGuid and Results.
            saveTreatmentUnit(treatmentProgram.TreatmentUnit);
            treatmentProgram.FreeTreatmentUnit(); // improve memory utilization...
            saveResults(treatmentProgram.TreatmentUnitGuid, treatmentProgram);
            if (_periodicWiseResultTables.Values.First().Count > maximalRowCount)
            {
                SavePartial();
            }
        }
    }

    #endregion ISimulation implementation
}
