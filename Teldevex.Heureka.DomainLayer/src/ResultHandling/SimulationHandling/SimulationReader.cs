/*
 * Reads one simulation's stored results through an Entity Framework Core result context and turns
 * them into DataTables. GetResultDataSet trims the Before, After and Treatment property
 * dictionaries to the stored properties, runs createResultQuery, and hands each result to
 * processResult. processResult fills a treatment-unit row and per-row treatment result rows (or
 * one joined table) from ResultExtract objects made by getResult. GetPivotedDataTable groups
 * results by unit and alternative into one row each, and GetSimulationTreatments rebuilds each
 * alternative's treatment list. The filter properties and JoinResultsInOneTable must be set before
 * reading, because both the query and the column set depend on them.
 */
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.HabitatModel;
using Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions;
using Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.UserDefined;
using Teldevex.Heureka.DomainLayer.UserMortality;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling;

/// <summary>
/// Reader bound to one simulation; its filter properties and private flags are instance state that
/// shapes both the database query and the table columns, so they carry over between calls on the
/// same instance.
/// </summary>
public class SimulationReader : ResultReader
{
  /// <summary>
  /// Properties declared on types with these names always pass the selected-properties checks in
  /// removeNonExistentProperties and ConditionPropertyInSelectedProperties, whatever the simulation
  /// selected.
  /// </summary>
  private static readonly string[] AlwaysIncludedTables = ["StandObjectData", "TreatmentUnit", "SiteData", "TreatmentUnitExternalData"];

  /// <summary>
  /// Declaring types whose values are read as a collection per result through GetValuesFromTable,
  /// giving a single or multi-period extract in getResult.
  /// </summary>
  private static readonly HashSet<Type> _multiColumnTables = [typeof(TreatmentData), typeof(ValueData)];
  /// <summary>
  /// Declaring types read once per mortality class by the class's RowNo index, giving a
  /// MortalityClassResultExtract.
  /// </summary>
  private static readonly HashSet<Type> _multiRowTables = [typeof(DiameterClassCuttingsData), typeof(MortalityPerDiameterClassData)];
  private readonly Simulation _simulation;
  /// <summary>
  /// Null means no filter: createResultQuery reads every alternative and GetSingleTableColumns adds
  /// an AlternativeNo column.
  /// </summary>
  private int? _alternativeNo;
  private int? _period;
  private bool _getRows;

  /// <summary>
  /// User result definitions, looked up by UserResultData property index minus one in
  /// tryGetUserResultDataAlias.
  /// </summary>
  private readonly string[] _userResultDescriptions;
  /// <summary>
  /// Aliases for the stand register's UserDefined columns, indexed by the number after
  /// "UserDefined" minus one; null when the analysis area has no forest database.
  /// </summary>
  private readonly string[] _standRegisterColumnAliases;
  /// <summary>
  /// Set by GetPivotedDataTable and cleared before it returns, so GetSingleTableColumns leaves out
  /// the Period and ResultGuid columns only for pivoted output.
  /// </summary>
  private bool _excludePeriodColumn;
  private bool _excludeResultGuidColumn;
  private bool _excludeOrderByClause;
  private bool _selectDistinct;

  /// <summary>
  /// Started in the constructor so the mortality classes load while other work runs;
  /// MortalityClasses blocks on its Result the first time getResult needs it.
  /// </summary>
  private readonly Task<IList<UserMortalityResultClass>> _mortalityClassesTask;

  /// <summary>
  /// Creates a reader with no simulation; the result database, user result descriptions and
  /// mortality task stay unset.
  /// </summary>
  public SimulationReader()
  {
  }

  /// <summary>
  /// Copies the identifiers createResultQuery filters on, reads the user result definitions at once
  /// and starts loading mortality classes in the background.
  /// </summary>
  public SimulationReader(Simulation simulation)
  {
    ArgumentNullException.ThrowIfNull(simulation, nameof(simulation));
    SimulationGuid = simulation.SimulationGuid;
    SimId = simulation.SimulationNo;
    SimulationType = simulation.SimulationType;
    ProjectGuid = simulation.ProjectGuid;
    ResultDatabase = simulation.SimulationManager.ResultDb;

    _simulation = simulation;

    _userResultDescriptions = ResultDatabase.GetUserResultDefinitions(_simulation);

    // Task.Run puts the load on the thread pool; any exception it throws surfaces later, when
    // MortalityClasses reads Result, wrapped in an AggregateException.
    _mortalityClassesTask = Task.Run(() => _simulation.GetMortalityClasses());

    // Stand register aliases are read only when a forest database is attached; otherwise
    // GetColumnDisplayName skips the alias lookup.
    if (simulation.AnalysisArea?.ForestDb != null)
    {
      _standRegisterColumnAliases = simulation.AnalysisArea.GetStandRegisterColumnAlias();
    }
  }

  public override ISimulation Simulation => _simulation;

  /// <summary>
  /// When set, createResultQuery keeps only this unit's results and GetSingleTableColumns drops the
  /// TreatmentUnitGuid, Description and AreaFactor columns.
  /// </summary>
  public Guid? TreatmentUnitGuid { get; set; }

  public int? AlternativeNo
  {
    get => _alternativeNo;
    set => _alternativeNo = value;
  }

  /// <summary>
  /// Filters createResultQuery to one period; unlike the other filters it does not change the
  /// column set.
  /// </summary>
  public int? Period
  {
    get => _period;
    set => _period = value;
  }

  protected int SimId { get; set; }

  protected Guid SimulationGuid { get; set; }

  protected SimulationType SimulationType { get; set; }

  protected Guid ProjectGuid { get; set; }

  protected ResultDb ResultDatabase { get; set; }

  /// <summary>
  /// When true, GetResultDataSet writes all values into one table with a RowNo column, and
  /// createResultQuery eagerly loads value and treatment data for each result.
  /// </summary>
  public bool JoinResultsInOneTable { get; set; }

  /// <summary>
  /// Blocks until the background load started in the constructor finishes.
  /// </summary>
  private IList<UserMortalityResultClass> MortalityClasses => _mortalityClassesTask.Result;

  internal override string MainTable => "RESULT";
  internal override string MainKeyColumn => "RESULTGUID";

  /// <summary>
  /// Matches on both SimulationGuid and TreatmentUnitGuid, so a result joins only the treatment
  /// unit row of its own simulation.
  /// </summary>
  internal override JoinedTable TreatmentUnitJoin => new("TREATMENTUNIT",
                                                         SqlJoinType.Inner,
                                                         new StringSqlExpression("RESULT.SimulationGuid = TREATMENTUNIT.SimulationGuid AND RESULT.TreatmentUnitGuid = TREATMENTUNIT.TreatmentUnitGuid"));

  /// <summary>
  /// Loads every result of the simulation with the property's table included, then extracts values
  /// in memory after ToList. Floats and doubles are rounded with Math.Round's default banker's
  /// rounding, so 2.5 gives 2 and 3.5 gives 4; values of any other type become null before
  /// GetMinMax runs.
  /// </summary>
  public override void GetMinMax(
    PropertyInfo property,
    TreatmentUnitResultType treatmentUnitResultType,
    SpeciesGroupCode? species,
    out int min,
    out int max)
  {
    using var context = _simulation.SimulationManager.ResultDb.DbInfo.CreateResultContext();
    var leftExpression = ResultDatabaseTableMapping.GetEntityTableExpression(property.DeclaringType!.Name);
    (min, max) = context.Results.Where(res => res.SimulationGuid == _simulation.SimulationGuid)
                        .Include(leftExpression)
                        .AsNoTracking()
                        .ToList()
                        .SelectMany(res => ResultDatabaseTableMapping.GetValuesFromTable(res, property, species))
                        .Select(obj => obj switch
                                       {
                                         float fl => (int?)Math.Round(fl),
                                         double db => (int?)Math.Round(db),
                                         int i => i,
                                         _ => null
                                       })
                        .GetMinMax(0);
  }

  public override void GetMinMax(
    PropertyInfo property,
    TreatmentUnitResultType treatmentUnitResultType,
    SpeciesGroupCode? species,
    out double min,
    out double max)
  {
    // Matched by declaring type name, so habitat properties skip the database query entirely.
    if (property.DeclaringType!.Name == "HabitatData")
    {
      // Habitat data uses a fixed range of 0 to 1
      min = 0.0;
      max = 1.0;
    }
    else
    {
      // Same in-memory extraction as the integer overload, but values are widened to double and
      // NaN is passed to GetMinMax.
      using var context = _simulation.SimulationManager.ResultDb.DbInfo.CreateResultContext();
      var leftExpression = ResultDatabaseTableMapping.GetEntityTableExpression(property.DeclaringType!.Name);
      (min, max) = context.Results.Where(res => res.SimulationGuid == _simulation.SimulationGuid)
                          .Include(leftExpression)
                          .AsNoTracking()
                          .ToList()
                          .SelectMany(res => ResultDatabaseTableMapping.GetValuesFromTable(res, property, species))
                          .Select(obj => obj switch
                                         {
                                           float fl => (double?)fl.ToDouble(),
                                           double db => db,
                                           int i => Convert.ToDouble(i),
                                           _ => null
                                         })
                          .GetMinMax(double.NaN);
    }

    // Rounds to two decimals, e.g. 12.3456 becomes 12.35; NaN is left as it is.
    if (!double.IsNaN(min)) min = Math.Round(min, 2);
    if (!double.IsNaN(max)) max = Math.Round(max, 2);
  }

  /// <summary>
  /// Checks every condition property in every global condition set against the simulation's
  /// selected properties. missingProperties is the same hash set that the loop fills, so each
  /// missing display name appears once even when several conditions use it. With null or empty
  /// GlobalConditions the result is true and the set stays empty. Each condition reports only its
  /// first missing property, because ConditionPropertyInSelectedProperties returns on the first
  /// failure.
  /// </summary>
  public bool SimulationIncludesAllPropertiesForReportDefinition(ReportDefinition definition,
                                                                 out IEnumerable<string> missingProperties)
  {
    var missingPropsHashSet = new HashSet<string>();
    missingProperties = missingPropsHashSet;
    var selectedProperties = _simulation.SelectedProperties;
    var isMissingProperty = false;
    if (definition.GlobalConditions != null && definition.GlobalConditions.Count > 0)
    {
      foreach (var condSet in definition.GlobalConditions)
      {
        foreach (var condProp in condSet)
        {
          if (!ConditionPropertyInSelectedProperties(selectedProperties, condProp, out var missingProp))
          {
            missingPropsHashSet.Add(missingProp);
            isMissingProperty = true;
          }
        }
      }
    }

    return !isMissingProperty;
  }

  public override DataSet GetResultDataSet()
  {
    return GetResultDataSet(out _);
  }

  /// <summary>
  /// Builds one table of treatment unit rows and, unless results are joined, a second table of
  /// result rows related to it by ResultGuid. The columnMetaData arrays follow the order of the
  /// tables in the returned DataSet.
  /// </summary>
  public override DataSet GetResultDataSet(out ColumnMetaData[][] columnMetaData)
  {
    columnMetaData = [];
    var treatUnitMetadata = new List<ColumnMetaData>();
    var resultMetadata = new List<ColumnMetaData>();

    // Pruning removes entries from the inherited BeforeProperties, TreatmentProperties and
    // AfterProperties dictionaries themselves, so the removal persists on this reader.
    if (Simulation is Simulation simulation)
    {
      removeNonExistentProperties(BeforeProperties, simulation.SelectedProperties);
      removeNonExistentProperties(TreatmentProperties, simulation.SelectedProperties);
      removeNonExistentProperties(AfterProperties, simulation.SelectedProperties);
    }

    initializePropertyDictionaries(out var propertyDicts, out var treatmentUnitResultTypeValues);

    var includeExpressions = new List<Expression<Func<ResultEntity, object>>>();
    // Lookup properties bring their own include expressions; every other property includes the
    // table of its declaring type, so properties sharing a table each add that table's expression.
    foreach (var prop in propertyDicts.SelectMany(dict => dict.Keys))
    {
      var attribute = prop.GetAttribute<Forest.LookUpPropertyAttribute>();
      if (attribute != null)
      {
        includeExpressions.AddRange(attribute.Includes);
      }
      else
      {
        includeExpressions.Add(ResultDatabaseTableMapping.GetEntityTableExpression(prop.DeclaringType!.Name));
      }
    }

    using var context = ResultDatabase.DbInfo.CreateResultContext();
    // maxPeriods is null, so every period is read; AsNoTracking keeps the entities out of the
    // change tracker because they are only read.
    var resultsAndOptimization = createResultQuery(context, includeExpressions, maxPeriods: null)
                                 .AsNoTracking()
                                 .ToList();

    var singleTableColumns = GetSingleTableColumns().ToList();
    CommonColumnTable singleTable, multiTable;
    // In joined mode the single table also gets RowNo and multiTable is the same DataTable object,
    // so processResult writes both kinds of values into one table.
    if (JoinResultsInOneTable)
    {
      singleTable = createTable("Treatment Units",
                                singleTableColumns.Append(new ValueTuple<string, Func<ResultAndOptimizationResult, int, object>>("RowNo", (_, i) => i)));
      multiTable = singleTable;
    }
    else
    {
      singleTable = createTable("Treatment Units", singleTableColumns);
      // The result table repeats the common columns, so each result row carries the ResultGuid
      // used by the relation below, and RowNo numbers the rows within one result.
      multiTable = createTable("Treatment result", singleTableColumns.Append(new ValueTuple<string, Func<ResultAndOptimizationResult, int, object>>("RowNo", (_, i) => i)));
    }

    foreach (var resultAndOptimization in resultsAndOptimization)
    {
      processResult(resultAndOptimization, singleTable, multiTable, treatmentUnitResultTypeValues, propertyDicts, treatUnitMetadata, resultMetadata);
    }

    // Renames columns with the metadata that the extracts collected while they added values.
    if (UseDisplayNames)
    {
      UpdateDisplayNames(singleTable.Table, treatUnitMetadata);
      UpdateDisplayNames(multiTable.Table, resultMetadata);
    }

    var dataSet = new DataSet();
    dataSet.Tables.Add(singleTable.Table);
    if (JoinResultsInOneTable)
    {
      // Both metadata lists describe columns of the same table here, so they are merged and
      // duplicates are removed by property, custom name and custom description.
      columnMetaData = [treatUnitMetadata.Concat(resultMetadata).DistinctBy(cmd => new { cmd.Property, cmd.CustomName, cmd.CustomDescription }).ToArray()];
      return dataSet;
    }
    // The result table is added only when some extract wrote multi-row columns. The relation is
    // created with createConstraints false, so it adds no unique or foreign key constraints on
    // ResultGuid.
    if (resultMetadata.Count > 0)
    {
      dataSet.Tables.Add(multiTable.Table);
      dataSet.Relations.Add(new DataRelation("Treatment results", singleTable.Table.Columns["ResultGuid"], multiTable.Table.Columns["ResultGuid"], false));
    }
    columnMetaData = dataSet.Tables.Count > 1 ? [treatUnitMetadata.ToArray(), resultMetadata.ToArray()] : [treatUnitMetadata.ToArray()];
    return dataSet;
  }

  /// <summary>
  /// Each entry pairs a column name with a function of the result and the row number within that
  /// result. The set depends on the filters, e.g. with TreatmentUnitGuid and AlternativeNo both set
  /// and ReadArea false only Period and ResultGuid remain. Derived readers can override it.
  /// </summary>
  protected virtual IEnumerable<(string, Func<ResultAndOptimizationResult, int, object>)> GetSingleTableColumns()
  {
    if (!_excludePeriodColumn) yield return ("Period", (ro, _) => ro.Result.Period);
    if (!_excludeResultGuidColumn) yield return ("ResultGuid", (ro, _) => ro.Result.ResultGuid);
    if (!TreatmentUnitGuid.HasValue)
    {
      yield return ("TreatmentUnitGuid", (ro, _) => ro.Result.TreatmentUnitGuid);
      yield return ("Description", (ro, _) => ro.Result.TreatmentUnit.Description);
      yield return ("AreaFactor", (ro, _) => ro.Result.TreatmentUnit.AreaFactor);
    }
    if (!_alternativeNo.HasValue) yield return ("AlternativeNo", (ro, _) => ro.Result.AlternativeNo);
    if (ReadArea)
    {
      yield return ("Area", (ro, _) => ro.Result.TreatmentUnit.Area);
      yield return ("Impediment", (ro, _) => ro.Result.TreatmentUnit.Impediment);
    }
  }

  /// <summary>
  /// Every column is typed object, so any extracted value, including DBNull, fits; the column
  /// functions are returned with the table so rows can be filled later.
  /// </summary>
  private static CommonColumnTable createTable(string name, IEnumerable<(string, Func<ResultAndOptimizationResult, int, object>)> columns)
  {
    var dt = new DataTable(name);

    var cols = columns.ToList();
    foreach (var (colName, _) in cols)
    {
      dt.Columns.Add(colName, typeof(object));
    }

    return new CommonColumnTable(dt, cols);
  }

  /// <summary>
  /// Fills the rows for one result. The multi rows get the common columns with their own row
  /// number, and the single row gets them with row number 0. Each property, and each of its
  /// species, then writes its extract into the rows. Rows are added to the tables only after every
  /// value has been set.
  /// </summary>
  private void processResult(ResultAndOptimizationResult resultAndOptimization, 
                             CommonColumnTable singleTable,
                             CommonColumnTable multiTable,
                             IEnumerable<TreatmentUnitResultType> treatmentUnitResultTypeValues, 
                             IList<IDictionary<PropertyInfo, IList<SpeciesGroupCode>>> propertyDicts,
                             IList<ColumnMetaData> singleMetadata,
                             IList<ColumnMetaData> multiMetadata)
  {
    // At least one row per result, so the joined table always has an extraRows[0] to serve as the
    // main row.
    var maxRowsForResult = getMaxRows(resultAndOptimization.Result);

    if (JoinResultsInOneTable) multiTable = singleTable;
    var extraRows = Enumerable.Range(0, maxRowsForResult)
                              .Select(rowNo =>
                                      {
                                        var row = multiTable.Table.NewRow();
                                        foreach (var col in multiTable.Columns)
                                        {
                                          row[col.Item1] = col.Item2(resultAndOptimization, rowNo);
                                        }

                                        return (row, rowNo);
                                      })
                              .ToList();

    // In joined mode the main row is the first extra row, so single values and the first multi-row
    // values share one row.
    var dataRow = JoinResultsInOneTable ? extraRows[0].row : singleTable.Table.NewRow();
    foreach (var col in singleTable.Columns)
    {
      dataRow[col.Item1] = col.Item2(resultAndOptimization, 0);
    }

    foreach (var resType in treatmentUnitResultTypeValues)
    {
      foreach (var (prop, species) in propertyDicts[(int)resType])
      {
        // A property with no species is read once with null species, meaning the whole stand;
        // otherwise it is read once per listed species.
        var speciesArr = species.IsNullOrEmpty() ? new SpeciesGroupCode?[] { null } : species.Cast<SpeciesGroupCode?>().ToArray();
        // species ?? [] gives ResultProperty a non-null species list.
        var resultProperty = new ResultProperty(prop, resType, species ?? []);
        foreach (var speciesIt in speciesArr)
        {
          var singleResult = getResult(resultAndOptimization.Result, resultProperty, speciesIt);
          singleResult.AddToTable(singleTable.Table, dataRow, singleMetadata, multiTable.Table, extraRows, multiMetadata, speciesIt, this);
        }
      }
    }

    if (JoinResultsInOneTable)
    {
      // In joined mode only the extra rows are added; dataRow is extraRows[0], so it is not added
      // twice.
      foreach (var (extraDataRow, _) in extraRows)
      {
        singleTable.Table.Rows.Add(extraDataRow);
      }
    }
    else
    {
      singleTable.Table.Rows.Add(dataRow);
      foreach (var (extraDataRow, _) in extraRows)
      {
        multiTable.Table.Rows.Add(extraDataRow);
      }
    }
  }

  /// <summary>
  /// Takes the larger of the treatment and value data counts, e.g. 3 treatment rows and 2 value
  /// rows give 3. Collections that were not loaded count as 0, and the floor of 1 still gives such
  /// a result one row.
  /// </summary>
  private static int getMaxRows(ResultEntity result)
  {
    return Math.Max(1, Math.Max(result.ResultTreatmentData?.Count ?? 0, result.ResultValueData?.Count ?? 0));
  }

  protected record ResultAndOptimizationResult(ResultEntity Result, OptimizationResultEntity OptimizationResult);

  protected record CommonColumnTable(DataTable Table, ICollection<(string, Func<ResultAndOptimizationResult, int, object>)> Columns);

  /// <summary>
  /// Finds the simulation by project, simulation number and type, applies each filter only when it
  /// is set, and sorts by unit, alternative and period. Because of this order, GetPivotedDataTable
  /// sees each unit and alternative group's periods in ascending order.
  /// </summary>
  private IQueryable<ResultAndOptimizationResult> createResultQuery(ResultDbContext context,
                                                                    IEnumerable<Expression<Func<ResultEntity, object>>> includes,
                                                                    int? maxPeriods)
  {
    var resultsQuery = context.Simulations.Where(simEntity => simEntity.ProjectGuid == ProjectGuid &&
                                                               simEntity.SimNo == SimId &&
                                                               simEntity.SimulationType == (int)SimulationType)
                              .SelectMany(simEntity => simEntity.Results)
                              .WhereIf(TreatmentUnitGuid.HasValue, result => result.TreatmentUnitGuid == TreatmentUnitGuid!.Value)
                              .WhereIf(_alternativeNo.HasValue, result => result.AlternativeNo == _alternativeNo!.Value)
                              .WhereIf(_period.HasValue, result => result.Period == _period!.Value)
                              .WhereIf(ForestDomainFilter?.Count > 0, result => ForestDomainFilter!.Contains(result.TreatmentUnit.ForestDomainNo))
                              .WhereIf(_selectDistinct, _ => true)
                              .WhereIf(maxPeriods.HasValue, result => result.Period < maxPeriods)
                              .Include(result => result.TreatmentUnit)
                              .OrderBy(result => result.TreatmentUnitGuid)
                              .ThenBy(result => result.AlternativeNo)
                              .ThenBy(result => result.Period)
                              .ApplyDistinctIncludes(includes);

    // These collections are loaded so getMaxRows and the extracts see every value and treatment
    // row when results share one table.
    if (JoinResultsInOneTable)
    {
      resultsQuery = resultsQuery.Include(result => result.ResultValueData)
                                 .Include(result => result.ResultTreatmentData);
    }

    // Only an OptimizationReader with an optimization joins the optimization results. The join is
    // inner, so a result with no matching optimization row for that optimization is dropped;
    // without an optimization the optimization result is null.
    var optReader = this as OptimizationReader;
    return optReader?.Optimization != null
             ? resultsQuery.Join(context.OptimizationResults.AsNoTracking(),
                                 result => new { result.SimulationGuid, result.AlternativeNo, result.TreatmentUnitGuid, OptimizationGuid = optReader.Optimization.Guid },
                                 optRes => new { optRes.SimulationGuid, optRes.AlternativeNo, optRes.TreatmentUnitGuid, optRes.OptimizationGuid },
                                 (result, optRes) => new ResultAndOptimizationResult(result, optRes))
             : resultsQuery.Select(result => new ResultAndOptimizationResult(result, null!));
  }

  /// <summary>
  /// Properties and DeclaringTypes are paired in order by Zip, which stops at the shorter sequence.
  /// Each pair passes when the property's database name is selected or its declaring type is always
  /// included. The first failure is returned as a display name, and the expression property is
  /// checked last.
  /// </summary>
  internal bool ConditionPropertyInSelectedProperties(ICollection<string> selectedProperties,
                                                      ConditionProperty conditionProperty,
                                                      out string missingProperty)
  {
    missingProperty = null;
    foreach (var (property, declaringType) in conditionProperty.Properties.Zip(conditionProperty.DeclaringTypes))
    {
      if (!selectedProperties.Contains(property.Property.DbName()) &&
          !AlwaysIncludedTables.Contains(declaringType.Name))
      {
        missingProperty = displayNameFromProperty(property);
        return false;
      }
    }

    // A condition with no expression property passes here once all its paired properties have
    // passed.
    if (conditionProperty.ExpressionProperty == null ||
        selectedProperties.Contains(conditionProperty.ExpressionProperty.Property.DbName()) ||
        conditionProperty.ExpressionProperty.Property.DeclaringType != null &&
        AlwaysIncludedTables.Contains(conditionProperty.ExpressionProperty.Property.DeclaringType.Name))
    {
      return true;
    }

    missingProperty = displayNameFromProperty(conditionProperty.ExpressionProperty);
    return false;
  }

  /// <summary>
  /// Produces "[type description].property display name". Inherited attributes are used when
  /// present, and the type or property name is used when they are not.
  /// </summary>
  private string displayNameFromProperty(ResultProperty prop)
  {
    string declaringTypeDisplayName = null;
    {
      var declaringType = prop.Property.DeclaringType;
      if (declaringType != null)
      {
        var attributes = (TreatmentUnitResultAttribute[])declaringType.GetCustomAttributes(typeof(TreatmentUnitResultAttribute), true);
        declaringTypeDisplayName = attributes.Length > 0 ? attributes[0].Description : declaringType.Name;
      }
    }

    string propertyDisplayName = null;
    {
      var property = prop.Property;
      if (property != null)
      {
        var attributes = (DisplayNameAttribute[])property.GetCustomAttributes(typeof(DisplayNameAttribute), true);
        propertyDisplayName = attributes.Length > 0 ? attributes[0].DisplayName : property.Name;
      }
    }

    return (declaringTypeDisplayName != null ? $"[{declaringTypeDisplayName}]." : string.Empty) + (propertyDisplayName ?? string.Empty);
  }

  /// <summary>
  /// A null or empty selection keeps everything. Keys are copied to an array first because entries
  /// are removed while looping. Each species is checked under its species-specific database name,
  /// from the end of the list so RemoveAt does not shift unchecked entries. For example, species
  /// [A, B] with only A's name selected leaves [A] and the property stays; with neither selected
  /// the property is removed. A property with no species list stays once its own name is selected.
  /// The species list is changed in place.
  /// </summary>
  private void removeNonExistentProperties(IDictionary<PropertyInfo, IList<SpeciesGroupCode>> properties,
                                           ICollection<string> selectedProperties)
  {
    if (selectedProperties == null || selectedProperties.Count == 0) return;
    foreach (var propInfo in properties.Keys.ToArray())
    {
      if (propInfo.DeclaringType != null && AlwaysIncludedTables.Contains(propInfo.DeclaringType.Name))
      {
        continue;
      }
      var dbName = propInfo.DbName();
      if (!selectedProperties.Contains(dbName))
      {
        properties.Remove(propInfo);
      }
      else
      {
        var speciesList = properties[propInfo];
        if (speciesList == null || speciesList.Count == 0)
        {
          continue;
        }

        var speciesRemoved = false;
        for (var i = speciesList.Count - 1; i >= 0; --i)
        {
          var species = speciesList[i];
          var speciesName = propInfo.DbName(species);
          if (!selectedProperties.Contains(speciesName))
          {
            speciesList.RemoveAt(i);
            speciesRemoved = true;
          }
        }

        if (speciesList.Count == 0 & speciesRemoved)
        {
          properties.Remove(propInfo);
        }
      }
    }
  }

  /// <summary>
  /// Produces one row per treatment unit and alternative, with period values spread into columns by
  /// AddToPivotTable. numberOfBaseColumns is the number of common columns, counted right after the
  /// table is created and before any property column is added.
  /// </summary>
  public DataTable GetPivotedDataTable(int numberOfPeriods, out int numberOfBaseColumns)
  {
    // numberOfPeriods is also the exclusive upper bound on Period in the query, so it must be
    // positive.
    if (numberOfPeriods < 1)
    {
      throw new ArgumentException("numberOfPeriods must be > 0");
    }

    var treatUnitMetadata = new List<ColumnMetaData>();

    getAllProperties(out var singleResultProperties, out var periodResultProperties);

    // Habitat properties are not pivoted; any of them makes the method return an empty table with
    // zero base columns.
    if (singleResultProperties.Concat(periodResultProperties).Any(prop => prop.Property?.DeclaringType?.Name == "HabitatData"))
    {
      var emptyTable = new DataTable("EmptyTable");
      numberOfBaseColumns = 0;
      return emptyTable;
    }

    // Removes only the first TreatmentUnit.Description property; the break also stops the loop
    // right after RemoveAt, so no index is skipped.
    for (var i = 0; i < singleResultProperties.Count; ++i)
    {
      if (singleResultProperties[i].Property.DeclaringType == typeof(TreatmentUnit) && singleResultProperties[i].Property.Name == "Description")
      {
        singleResultProperties.RemoveAt(i);
        break;
      }
    }

    var includeExpressions = new List<Expression<Func<ResultEntity, object>>>();
    foreach (var prop in periodResultProperties.Concat(singleResultProperties).Select(p => p.Property))
    {
      var attribute = prop.GetAttribute<Forest.LookUpPropertyAttribute>();
      if (attribute != null)
      {
        includeExpressions.AddRange(attribute.Includes);
      }
      else
      {
        includeExpressions.Add(ResultDatabaseTableMapping.GetEntityTableExpression(prop.DeclaringType!.Name));
      }
    }

    using var context = ResultDatabase.DbInfo.CreateResultContext();
    // Grouping runs in memory after ToList, and each group keeps the unit, alternative and period
    // order of the query.
    var resultsAndOptimization = createResultQuery(context, includeExpressions, numberOfPeriods)
                                 .ToList()
                                 .GroupBy(resAndOpt => new { resAndOpt.Result.TreatmentUnit.TreatmentUnitGuid, resAndOpt.Result.AlternativeNo })
                                 .ToList();
    // A pivoted row spans many periods, so no single period or result guid belongs to it.
    _excludeResultGuidColumn = true;
    _excludePeriodColumn = true;
    _excludeOrderByClause = true;
    var singleTableColumns = GetSingleTableColumns().ToList();
    // Restores the default column set so later calls to GetResultDataSet include Period and
    // ResultGuid again.
    _excludeResultGuidColumn = false;
    _excludePeriodColumn = false;
    _excludeOrderByClause = false;
    var (table, _) = createTable("Treatment Units", singleTableColumns);

    numberOfBaseColumns = table.Columns.Count;

    // Common columns come from the group's first result. Single-result properties are read from
    // that first result only, and period properties from every result of the group in period
    // order.
    foreach (var resultOrResults in resultsAndOptimization)
    {
      var dataRow = table.NewRow();
      foreach (var (colName, colFunc) in singleTableColumns)
      {
        dataRow[colName] = colFunc.Invoke(resultOrResults.First(), 0);
      }

      foreach (var prop in periodResultProperties.Concat(singleResultProperties))
      {
        // DefaultIfEmpty yields one null species when the property has no species, so the whole
        // stand value is read once.
        foreach (var speciesIt in prop.Species.Cast<SpeciesGroupCode?>().DefaultIfEmpty())
        {
          if (prop.SingleResult || prop.TreatmentUnitResult == null)
          {
            var extr = getResult(resultOrResults.First().Result, prop, speciesIt);
            extr.AddToPivotTable(table, dataRow, this);
          }
          else
          {
            foreach (var r in resultOrResults)
            {
              var extr = getResult(r.Result, prop, speciesIt);
              extr.AddToPivotTable(table, dataRow, this);
            }
          }
        }
      }

      table.Rows.Add(dataRow);
    }

    if (UseDisplayNames)
    {
      UpdateDisplayNames(table, treatUnitMetadata);
    }

    // Just making sure we don't have unneccesary information in the table; a reader of one
    // treatment unit has no such column (GetSingleTableColumns leaves it out).
    if (!TreatmentUnitGuid.HasValue) table.Columns.Remove("TreatmentUnitGuid");
    return table;
  }

  /// <summary>
  /// Checks the cases in order: a lookup attribute reads its own value; multi-column tables yield
  /// all values, as one extract when the property is a single result; mortality tables yield one
  /// value per mortality class, in class order and indexed by RowNo; everything else yields one
  /// value.
  /// </summary>
  private ResultExtract getResult(ResultEntity result, ResultProperty prop, SpeciesGroupCode? species)
  {
    var propertyInfo = prop.Property;
    var lookUpAttribute = propertyInfo.GetAttribute<Forest.LookUpPropertyAttribute>();
    if (lookUpAttribute != null)
    {
      return new SingleResultExtract(prop, result.Period, lookUpAttribute.GetValue(result));
    }

    var hasMortData = _multiRowTables.Contains(propertyInfo.DeclaringType!);
    if (_multiColumnTables.Contains(propertyInfo.DeclaringType!))
    {
      var values = ResultDatabaseTableMapping.GetValuesFromTable(result, propertyInfo, species);
      return prop.SingleResult || prop.TreatmentUnitResult == null
        ? new SingleResultExtract(prop, result.Period, values)
        : new MultiPeriodResultExtract(prop, result.Period, values);
    }

    if (hasMortData)
    {
      var list = new List<(UserMortalityResultClass, object)>(MortalityClasses.Count);
      foreach (var cls in MortalityClasses)
      {
        var valFromTable = ResultDatabaseTableMapping.GetIndexedValueFromTable(result, propertyInfo, species, cls.RowNo);
        list.Add((cls, valFromTable));
      }
      return new MortalityClassResultExtract(prop, result.Period, list);
    }

    var valFromTableSingle = ResultDatabaseTableMapping.GetValueFromTable(result, propertyInfo, species);
    return new SingleResultExtract(prop, result.Period, valFromTableSingle);
  }

  /// <summary>
  /// Fills both lists in Before, After, Treatment order, which becomes the column order that
  /// GetPivotedDataTable writes.
  /// </summary>
  private void getAllProperties(out List<ResultProperty> singleResultProperties, out List<ResultProperty> periodResultProperties)
  {
    singleResultProperties = [];
    periodResultProperties = [];

    addProperties(singleResultProperties, periodResultProperties, BeforeProperties, TreatmentUnitResultType.Before);
    addProperties(singleResultProperties, periodResultProperties, AfterProperties, TreatmentUnitResultType.After);
    addProperties(singleResultProperties, periodResultProperties, TreatmentProperties, TreatmentUnitResultType.Treatment);
  }

  /// <summary>
  /// A property goes to the single list when it is a single result or has no treatment unit result;
  /// otherwise it is read for every period. A null species list becomes empty, so the pivot loop
  /// reads it once with null species.
  /// </summary>
  private void addProperties(IList<ResultProperty> singleResultProperties,
                             IList<ResultProperty> periodResultProperties,
                             IDictionary<PropertyInfo, IList<SpeciesGroupCode>> propertiesToAdd,
                             TreatmentUnitResultType resultType)
  {
    foreach (var kv in propertiesToAdd)
    {
      var speciesGroupCodes = kv.Value ?? [];
      var prop = new ResultProperty(kv.Key, resultType, speciesGroupCodes);
      if (prop.SingleResult || prop.TreatmentUnitResult == null)
      {
        singleResultProperties.Add(prop);
      }
      else
      {
        periodResultProperties.Add(prop);
      }
    }
  }

  protected virtual string GetColumnDisplayName(ColumnMetaData cmd)
  {
    return GetColumnDisplayName(cmd.Property, cmd.Species, cmd.ResultType);
  }

  /// <summary>
  /// Tries, in order, a user result alias, a stand register alias, the short display name when
  /// UseShortDisplayNames is set, the DisplayName attribute, and finally the property name. With
  /// CleanColumnNames the declaring type name is prefixed and only "_species" is appended;
  /// otherwise the full suffix is appended, e.g. species S with After gives "_S_After".
  /// </summary>
  public override string GetColumnDisplayName(PropertyInfo property,
                                              SpeciesGroupCode? species,
                                              TreatmentUnitResultType treatmentUnitResultType)
  {
    // User result aliases get a suffix without species, so only the result type can follow the
    // alias.
    if (property.ReflectedType?.Equals(typeof(UserResultData)) == true && tryGetUserResultDataAlias(property, out var displayName))
    {
      return (CleanColumnNames ? $"{property.DeclaringType?.Name} " : string.Empty) + $"{displayName} {getColumnSuffix(species: null, treatmentUnitResultType)}";
    }

    if (property.DeclaringType == typeof(StandObjectData) && property.Name.StartsWith("UserDefined") && _standRegisterColumnAliases != null)
    {
      // The digits after "UserDefined" are parsed and reduced by one, e.g. UserDefined3 reads
      // alias index 2; a null alias falls through to the normal naming.
      var index = int.Parse(property.Name.Substring("UserDefined".Length)) - 1;
      if (_standRegisterColumnAliases[index] != null) return _standRegisterColumnAliases[index];
    }
    
    string propertyColumnName;
    var shortAttribute = UseShortDisplayNames ? property.GetAttribute<DisplayNameShortAttribute>() : null;
    if (shortAttribute is { })
    {
      propertyColumnName = shortAttribute.Description;
    }
    else
    {
      var displayNameAttribute = property.GetAttribute<DisplayNameAttribute>();
      if (displayNameAttribute != null)
      {
        propertyColumnName = (CleanColumnNames ? $"{property.DeclaringType?.Name} " : string.Empty) + displayNameAttribute.DisplayName;
      }
      else
      {
        propertyColumnName = (CleanColumnNames ? $"{property.DeclaringType?.Name} " : string.Empty) + property.Name;
      }
    }

    if (CleanColumnNames)
      propertyColumnName += species.HasValue ? "_" + species.Value : string.Empty;
    else
      propertyColumnName += getColumnSuffix(species.HasValue ? species.ToString() : null, treatmentUnitResultType);

    return propertyColumnName;
  }

  /// <summary>
  /// The property index is one-based, e.g. index 1 reads description 0. An index past the array or
  /// an empty description counts as having no alias.
  /// </summary>
  private bool tryGetUserResultDataAlias(PropertyInfo property, [NotNullWhen(true)] out string displayName)
  {
    var descriptionIndex = UserResultData.PropertyIndex(property) - 1;
    displayName = descriptionIndex >= _userResultDescriptions.Length ? null : _userResultDescriptions[descriptionIndex];
    return !string.IsNullOrEmpty(displayName);
  }

  public override string GetColumnName(PropertyInfo property,
                                       SpeciesGroupCode? species,
                                       TreatmentUnitResultType treatmentUnitResultType)
  {
    return GetColumnName(property.Name, species.HasValue ? species.ToString() : null, treatmentUnitResultType);
  }

  /// <summary>
  /// Appends species and result type, e.g. "Prop" with species "S" and After gives "Prop_S_After",
  /// and with Treatment gives "Prop_S".
  /// </summary>
  public static string GetColumnName(string propertyName, string? species, TreatmentUnitResultType treatmentUnitResultType)
  {
    return propertyName + getColumnSuffix(species, treatmentUnitResultType);
  }

  /// <summary>
  /// Only Before and After add a result type part; the species part is put in front of it, so
  /// species always precedes the result type.
  /// </summary>
  private static string getColumnSuffix(string? species, TreatmentUnitResultType treatmentUnitResultType)
  {
    var suffix = string.Empty;
    if (treatmentUnitResultType == TreatmentUnitResultType.Before || treatmentUnitResultType == TreatmentUnitResultType.After)
    {
      suffix = "_" + treatmentUnitResultType;
    }

    if (species != null)
    {
      suffix = "_" + species + suffix;
    }

    return suffix;
  }

  /// <summary>
  /// Habitat results and the base unit tables keep their own names in upper case, e.g. SiteData
  /// gives "SITEDATA"; every other type gets the "RESULT_" prefix, e.g. ValueData gives
  /// "RESULT_VALUEDATA".
  /// </summary>
  public override string GetTableName(Type t)
  {
    if (t == typeof(HabitatData) || t.Name == "HabitatData")
    {
      return "HABITATSIMULATIONRESULT";
    }

    if (t == typeof(TreatmentUnit) || t == typeof(SiteData) || t == typeof(StandObjectData) || t == typeof(TreatmentUnitExternalData))
    {
      return t.Name.ToUpper();
    }

    return "RESULT_" + t.Name.ToUpper();
  }

  /// <summary>
  /// processResult indexes propertyDicts by (int)resType, so this array order must match the
  /// numeric values of those enum members.
  /// </summary>
  private void initializePropertyDictionaries(out IDictionary<PropertyInfo, IList<SpeciesGroupCode>>[] propertyDicts,
                                               out TreatmentUnitResultType[] treatmentUnitResultTypeValues)
  {
    propertyDicts = [BeforeProperties, AfterProperties, TreatmentProperties];

    treatmentUnitResultTypeValues =
    [
      TreatmentUnitResultType.Before, TreatmentUnitResultType.After, TreatmentUnitResultType.Treatment,
    ];
  }

  /// <summary>
  /// Attaches a treatment list to every given alternative and groups the alternatives by treatment
  /// unit guid. Stored simulation treatments are used when any exist, and treatmentsPastHorizon is
  /// true exactly then. Otherwise the lists are built from each result's treatment data. An
  /// alternative with no treatments still gets an empty list and is still added.
  /// </summary>
  public IDictionary<Guid, ICollection<TreatmentUnitAlternative>> GetSimulationTreatments(ICollection<TreatmentUnitAlternative> alternatives,
                                                                                           out bool treatmentsPastHorizon)
  {
    var alternativesByTreatmentUnitGuid = new Dictionary<Guid, ICollection<TreatmentUnitAlternative>>();
    using var context = ResultDatabase.DbInfo.CreateResultContext();
    var sortedTreatmentsQuery = context.SimulationTreatments.Where(simTreat => simTreat.SimulationGuid == Simulation.Guid)
                                       .OrderBy(simTreat => simTreat.Period);
    // Groups are keyed by an anonymous type, which compares by value; the lookup keys built later
    // use the same property names, types and order, so they compile to the same type and match.
    var dbTreatmentsByTreatmentUnit = sortedTreatmentsQuery.AsNoTracking().AsEnumerable()
                                                           .GroupBy(simTreat => new { simTreat.TreatmentUnitGuid, simTreat.AlternativeNo })
                                                           .ToDictionary(simTreatGroup => simTreatGroup.Key);

    var treatmentPlanCount = dbTreatmentsByTreatmentUnit.Count;
    treatmentsPastHorizon = treatmentPlanCount > 0;
    if (treatmentPlanCount == 0)
    {
      // Runs one results query per distinct alternative number rather than one per alternative.
      foreach (var kv in sortAlternatives(alternatives))
      {
        var resultTreatmentDataDictionary = context.Results.Include(result => result.ResultTreatmentData)
                                                   .Where(result => result.SimulationGuid == Simulation.Guid &&
                                                                    result.AlternativeNo == kv.Key)
                                                   .AsEnumerable()
                                                   .GroupBy(result => new { result.TreatmentUnitGuid, result.AlternativeNo })
                                                   .ToDictionary(results => results.Key,
                                                                 results => results.SelectMany(result => result.ResultTreatmentData.Select(td => new { result.Period, TreatmentData = td })));
        foreach (var alternative in kv.Value)
        {
          var alternativeAndTreatmentUnitGuid = new { TreatmentUnitGuid = alternative.Guid, alternative.AlternativeNo };
          // rows stays null when this unit and alternative have no results, which leaves the
          // alternative with an empty list.
          resultTreatmentDataDictionary.TryGetValue(alternativeAndTreatmentUnitGuid, out var rows);
          var newList = new List<TreatmentInfo>();
          addAlternativeToDictionary(newList, alternative, alternativesByTreatmentUnitGuid);
          if (rows != null)
          {
            foreach (var row in rows)
            {
              // A zero treatment code means no treatment in that period.
              if (row.TreatmentData.Treatment == 0) continue;
              var year = row.Period;
              var treatmentRow = new TreatmentRow(row.TreatmentData);
              TreatmentInfo t;
              if (TreatmentCollection.IsFelling(treatmentRow.Treatment))
              {
                // Thinning intensity is stored in percent and passed as a fraction, e.g. 30
                // becomes 0.3; the period and the row's own Year are passed separately.
                t = new TreatmentInfo(treatmentRow.Treatment, year, treatmentRow.Year, treatmentRow.ThinningIntensity * 0.01, treatmentRow.Enforced);
              }
              else
              {
                // Unknown is passed as null, meaning no regeneration species.
                var speciesGroup = treatmentRow.RegenerationSpeciesGroup != SpeciesGroupCode.Unknown
                                     ? (SpeciesGroupCode?)treatmentRow.RegenerationSpeciesGroup
                                     : null;
                t = new TreatmentInfo(treatmentRow.Treatment, year, treatmentRow.Year, speciesGroup);
              }

              newList.Add(t);
            }
          }
        }
      }
    }
    else
    {
      foreach (var alternative in alternatives)
      {
        var alternativeAndTreatmentUnitGuid = new { TreatmentUnitGuid = alternative.Guid, alternative.AlternativeNo };
        if (dbTreatmentsByTreatmentUnit.TryGetValue(alternativeAndTreatmentUnitGuid, out var rows))
        {
          var treatmentsForThisAlternative = rows.Select(r => new TreatmentInfo(r))
                                                 .ToList();
          addAlternativeToDictionary(treatmentsForThisAlternative, alternative, alternativesByTreatmentUnitGuid);
        }
        else
        {
          var treatmentsForThisAlternative = new List<TreatmentInfo>();
          addAlternativeToDictionary(treatmentsForThisAlternative, alternative, alternativesByTreatmentUnitGuid);
        }
      }
    }

    return alternativesByTreatmentUnitGuid;
  }

  private static IDictionary<int, List<TreatmentUnitAlternative>> sortAlternatives(ICollection<TreatmentUnitAlternative> alternatives)
  {
    return alternatives.GroupBy(a => a.AlternativeNo)
                       .ToDictionary(g => g.Key,
                                     g => g.ToList());
  }

  /// <summary>
  /// The treatment list is set on the alternative before the alternative is filed under its unit
  /// guid; GetOrAdd creates that unit's list on first use.
  /// </summary>
  private void addAlternativeToDictionary(List<TreatmentInfo> treatmentInfos,
                                          TreatmentUnitAlternative alternative,
                                          Dictionary<Guid, ICollection<TreatmentUnitAlternative>> dictionaryToAddTo)
  {
    alternative.SetTreatments(treatmentInfos);
    var treatmentGroup = dictionaryToAddTo.GetOrAdd(alternative.Guid, () => new List<TreatmentUnitAlternative>());
    treatmentGroup.Add(alternative);
  }

  /// <summary>
  /// Converts the nullable stored fields of a treatment data row. Treatment and regeneration
  /// species go through ToValidEnumOrDefault with None and Unknown as defaults, Year and
  /// ThinningIntensity through ValidOrThrow, and a null Enforced becomes false.
  /// </summary>
  private class TreatmentRow
  {
    public TreatmentRow(TreatmentDataEntity row)
    {
      Treatment = row.Treatment.ToValidEnumOrDefault(TreatmentType.None);
      Year = row.Year.ValidOrThrow<float>("row.Year");
      ThinningIntensity = row.ThinningIntensity.ValidOrThrow<float>("row.ThinningIntensity");
      RegenerationSpeciesGroup = row.RegenerationSpeciesGroup.ToValidEnumOrDefault(SpeciesGroupCode.Unknown);
      Enforced = row.Enforced.GetValueOrDefault(false);
    }

    public TreatmentType Treatment { get; }

    public double Year { get; }

    public double YearOffset { get; }

    public double ThinningIntensity { get; }

    public bool Enforced { get; }

    public SpeciesGroupCode RegenerationSpeciesGroup { get; }
  }
}
