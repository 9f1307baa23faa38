/*
 * Reads one simulation's optimization results, applying the base reader's forest domain filter and
 * an optional productive-land filter. The constructor checks the optimization and opens its result
 * database. GetPeriodTotalDataTable first drops aggregates whose properties are not among the
 * simulation's selected properties. It then works out which entity tables the remaining aggregates
 * and their conditions read, and loads result rows joined to their optimization rows. Each
 * aggregate turns those rows into per-period values, which are laid out as one row per period.
 * GetTreatmentUnitGuidsFromConditions runs the same join for a single period, keeps only fully
 * chosen alternatives and evaluates the condition groups in memory.
 */
using System.Collections;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;
using System.Data;
using DbResult = Teldevex.Heureka.BaseLayer.Database.ResultDb.Models.ResultEntity;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling.ConditionEvaluation;
using Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;

public class OptimizationReader : SimulationReader
{
    /// <summary>
    /// Simple aggregates on these tables are always kept, whatever properties were selected.
    /// </summary>
    private readonly string[] AlwaysIncludedTables = ["StandObjectData", "TreatmentUnit", "SiteData"];

    public OptimizationReader(IOptimization optimization, Simulation simulation)
        : base(simulation)
    {
        if (optimization == null)
        {
            throw new ArgumentNullException(nameof(optimization));
        }

        // Zero is accepted; only negative simulation numbers are rejected.
        if (optimization.SimulationNo < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(optimization), "SimulationId can't be less than zero for the optimization");
        }

        if (optimization.ProjectGuid == Guid.Empty)
        {
            throw new ArgumentNullException("Project GUID");
        }

        if (optimization.TargetDatabase == null)
        {
            throw new ArgumentNullException("Target Database");
        }

        Optimization = optimization;
        SimId = optimization.SimulationNo;
        ProjectGuid = optimization.ProjectGuid;
        // 60 * 60 = 3600 seconds, passed to the result database for long aggregate queries.
        int timeoutSeconds = 60 * 60; // One hour
        ResultDatabase = new ResultDb(Optimization.TargetDatabase, ProjectGuid, timeoutSeconds);
        // Proportion weighting is on by default, matching the DefaultValue attribute.
        IncludeProportionInQuery = true;
    }

    public IOptimization Optimization { get; private set; }

    /// <summary>
    /// Adds a Proportion column to the base columns; it is null for results that have no
    /// optimization row.
    /// </summary>
    protected override IEnumerable<(string, Func<ResultAndOptimizationResult, int, object>)> GetSingleTableColumns() =>
        base.GetSingleTableColumns().Append(("Proportion", (ResultAndOptimizationResult result, int _) => (object)result.OptimizationResult?.Proportion!));

    [DefaultValue(true)]
    public bool IncludeProportionInQuery { get; set; }

    /// <summary>
    /// Returns Period and PeriodYear columns plus one double column per kept aggregate;
    /// excludedAggregates receives those dropped by the selected-property check.
    /// </summary>
    public DataTable GetPeriodTotalDataTable(PeriodAggregate[] periodAggregates, bool includeOnlyProductiveArea, out ISet<PeriodAggregate> excludedAggregates)
    {
        // Must run before the query, because containsHabitatData decides the proportion threshold
        // used in the join filter below.
        List<PeriodAggregate> periodAggrSelection = filterAggregates(periodAggregates, out bool containsHabitatData, out excludedAggregates);

        // Build an explicit list of tables to include.
        IEnumerable<string> tablesToInclude = getTablesToInclude(periodAggrSelection);

        using ResultDbContext context = ResultDatabase.DbInfo.CreateResultContext();

        // WhereIf applies a filter only when its flag is true, so a null or empty
        // ForestDomainFilter leaves every domain in.
        IQueryable<DbResult> optimizationResultQuery =
            context.Results
            .Where(r => r.SimulationGuid == SimulationGuid)
            .WhereIf(includeOnlyProductiveArea, getProductiveResultExpression())
            .WhereIf(ForestDomainFilter?.Count > 0, r => ForestDomainFilter!.Contains(r.TreatmentUnit.ForestDomainNo))
            .Include(r => r.TreatmentUnit.StandObjectData)
            .Include(r => r.TreatmentUnit.SiteData)
            .ApplyDistinctIncludes(tablesToInclude.Select(ResultDatabaseTableMapping.GetEntityTableExpression));

        var optimizationResults = context.OptimizationResults;
        // The composite key pairs each result row with the optimization row for the same unit and
        // alternative. With habitat data, only alternatives at proportion 1 or more are kept;
        // otherwise any positive share counts. A unit split 0.6/0.4 between two alternatives gives
        // two rows normally, but none when habitat data is requested.
        var joinedQuery = optimizationResultQuery
            .Join(optimizationResults,
                r => new
                {
                    r.SimulationGuid,
                    r.TreatmentUnitGuid,
                    r.AlternativeNo
                },
                o => new
                {
                    o.SimulationGuid,
                    o.TreatmentUnitGuid,
                    o.AlternativeNo,
                },
                (r, o) => new
                {
                    r, o,
                })
            .Where(joined => (joined.o.SimulationGuid == SimulationGuid) && ((containsHabitatData) ? joined.o.Proportion >= 1f : joined.o.Proportion > 0))
            .Select(joined => new
            {
                Result = joined.r,
                Proportion = joined.o.Proportion
            });

        // The join is materialized once, and every aggregate below reuses this in-memory list.
        var resultsWithProportion = joinedQuery.AsNoTracking().ToList();

        // --------------------------------------------------------
        // Build grouped values using your existing aggregate logic
        // --------------------------------------------------------
        var periodValues = new List<(string columnName, PeriodAggregate aggregate, List<object?> values)>();
        // Each aggregate overwrites this through its out parameter, so the last aggregate's years
        // label the rows; with no aggregates it stays empty and no rows are built.
        IList<double> periodYears = Array.Empty<double>();

        var resultTable = new DataTable();
        resultTable.Columns.Add("Period", typeof(int));
        resultTable.Columns.Add("PeriodYear", typeof(double));

        foreach (PeriodAggregate agg in periodAggrSelection)
        {
            string columnName = agg.GetColumnNameAlias(this);

            resultTable.Columns.Add(columnName, typeof(double));

            // IncludeProportionInQuery tells the aggregate whether to weight each result by its
            // proportion.
            var perPeriod = agg.GetValuePerPeriod(
                resultsWithProportion.Select(x => ((DbResult Result, float Proportion))(x.Result, x.Proportion)),
                IncludeProportionInQuery,
                out periodYears);

            periodValues.Add((columnName, agg, perPeriod));
        }

        // --------------------------------------------------------
        // Flatten into rows
        // --------------------------------------------------------
        int maxPeriodCount = periodValues.Select(t => t.values.Count).DefaultIfEmpty().Max();

        // The row count is the longest value list, or 0 when there are no aggregates; every value
        // list and periodYears must hold at least that many entries.
        for (int period = 0; period < maxPeriodCount; period++)
        {
            DataRow row = resultTable.NewRow();
            row["Period"] = period;
            row["PeriodYear"] = periodYears[period];

            foreach ((string name, PeriodAggregate _, List<object?> values) in periodValues)
            {
                // DataRow cannot store null, so missing values become DBNull.
                row[name] = values[period] ?? DBNull.Value;
            }

            resultTable.Rows.Add(row);
        }

        return resultTable;
    }

    /// <summary>
    /// Returns the treatment units whose fully chosen alternative, in the given period, passes
    /// conditionGroups.
    /// </summary>
    public HashSet<Guid> GetTreatmentUnitGuidsFromConditions(IList<IList<ConditionProperty>> conditionGroups, bool includeOnlyProductiveArea, int period)
    {
        // Condition properties name their entity tables through their declaring types; those
        // tables are loaded so the evaluation can read them after the context is gone.
        IEnumerable<string> dbTableNames = conditionGroups.SelectMany<IList<ConditionProperty>, ConditionProperty>((c) => c)
            .SelectMany<ConditionProperty, ResultProperty>((c) => c.Properties)
            .Select<ResultProperty, string>((rp) => rp.Property.DeclaringType!.Name)
            .Distinct<string>();

        using ResultDbContext context = ResultDatabase.DbInfo.CreateResultContext();
        IQueryable<DbResult> optimizationResultQuery = context.Results
            .Where(r => r.SimulationGuid == SimulationGuid && r.Period == period)
            .WhereIf(includeOnlyProductiveArea, getProductiveResultExpression())
            .WhereIf(ForestDomainFilter?.Count > 0, r => ForestDomainFilter!.Contains(r.TreatmentUnit.ForestDomainNo))
            .Include(r => r.TreatmentUnit.StandObjectData)
            .Include(r => r.TreatmentUnit.SiteData)
            .ApplyDistinctIncludes(dbTableNames.Select(ResultDatabaseTableMapping.GetEntityTableExpression));

        var optimizationResults = context.OptimizationResults;
        // Unlike the period totals, only alternatives with proportion at least 1 count here,
        // whether or not habitat data is involved.
        var joinedQuery = optimizationResultQuery
            .Join(optimizationResults,
                r => new
                {
                    r.SimulationGuid,
                    r.TreatmentUnitGuid,
                    r.AlternativeNo
                },
                o => new
                {
                    o.SimulationGuid,
                    o.TreatmentUnitGuid,
                    o.AlternativeNo,
                },
                (r, o) => new
                {
                    r,
                    o
                })
            .Where(joined => joined.o.SimulationGuid == SimulationGuid && joined.o.Proportion >= 1)
            .Select(joined => joined.r);

        // Conditions are evaluated in memory after ToList. Boxing to object lets OfType<Guid> keep
        // only Guid values, and the set removes duplicates when several rows share one unit.
        return joinedQuery.AsNoTracking().ToList()
            .Select(r => (object?)ConditionPropertyEvaluator.FilterResults(r, conditionGroups, new object[] { r.TreatmentUnitGuid }).FirstOrDefault())
            .OfType<Guid>()
            .ToHashSet();
    }

    /// <summary>
    /// Collects the tables read by the aggregates themselves and by their per-aggregate and global
    /// conditions; null names are dropped and duplicates removed.
    /// </summary>
    private static IEnumerable<string> getTablesToInclude(List<PeriodAggregate> included)
    {
        IEnumerable<string> aggregateTables = included.Select(getTableName);

        IEnumerable<string?> conditionTables = included.OfType<IConditionalPeriodAggregate>()
            .SelectMany(a => a.ConditionProperties.Concat(a.GlobalConditions))
            .SelectMany(cp => cp)
            .SelectMany(c => c.Properties)
            .Select(p => p.Property.DeclaringType?.Name);

        return aggregateTables.Concat(conditionTables).OfType<string>().Distinct();
    }

    /// <summary>
    /// Counts land as productive when impediment is below 1 and the land-use code is 0. The
    /// result's LandUseBefore is used when present; otherwise the unit's current code is used, and
    /// null counts as 0. Example: no land-use row, current code null, impediment 0.5 gives
    /// productive.
    /// </summary>
    private static Expression<Func<DbResult, bool>> getProductiveResultExpression() =>
        result => result.TreatmentUnit.Impediment < 1f &&
                ((result.ResultLandUseData == null || result.ResultLandUseData.LandUseBefore == null)
                    ? (result.TreatmentUnit.CurrentLandUseCode == null || result.TreatmentUnit.CurrentLandUseCode == 0)
                    : result.ResultLandUseData.LandUseBefore == 0);

    /// <summary>
    /// Only simple and area aggregates are supported; any other aggregate type passed to
    /// GetPeriodTotalDataTable throws here.
    /// </summary>
    private static string getTableName(PeriodAggregate agg) => agg switch
    {
        SimplePeriodAggregate agg1 =>
            agg1.ResultProperty.Property.DeclaringType?.Name ??
            throw new ArgumentNullException(),
        AreaPeriodAggregate => "TreatmentUnit",
        _ => throw new NotSupportedException()
    };

    /// <summary>
    /// Filters the aggregates by the table name and the selected property names and returns the aggregates to include.
    /// </summary>
    private List<PeriodAggregate> filterAggregates(PeriodAggregate[] periodAggregates, out bool containsHabitatData, out ISet<PeriodAggregate> excludedAggregates)
    {
        excludedAggregates = new HashSet<PeriodAggregate>();
        containsHabitatData = false;
        List<PeriodAggregate> result = [];

        ISet<string> selProps = Simulation.SelectedProperties;
        // When nothing is selected, every aggregate is kept and containsHabitatData stays false.
        bool emptySelectedProps = selProps.IsNullOrEmpty();

        foreach (PeriodAggregate agg in periodAggregates)
        {
            // Null means undecided and is treated as include at the end.
            bool? aggregateFilter = null;

            // Special selection of aggregates
            if (!emptySelectedProps && agg is SimplePeriodAggregate sAggr)
            {
                // Habitat data is only detected when some properties are selected.
                if (sAggr.ResultProperty?.Property?.DeclaringType?.Name == "HabitatData")
                {
                    containsHabitatData = true;
                }

                if (AlwaysIncludedTables.Contains(sAggr.ResultProperty?.Property?.DeclaringType?.Name))
                {
                    aggregateFilter = true;
                }
                else
                {
                    if (sAggr.ResultProperty?.Species.Count > 0)
                    {
                        // A species-specific property is kept only if the database name for every
                        // one of its species is selected. For example, a property for two species
                        // with only one name selected is excluded.
                        aggregateFilter = sAggr.ResultProperty.Species.All(s => selProps.Contains(sAggr.ResultProperty.Property?.DbName(s) ?? string.Empty));
                    }
                    else
                    {
                        aggregateFilter = selProps.Contains(sAggr.ResultProperty?.Property?.DbName() ?? string.Empty);
                    }
                }
            }

            // Selection of condition properties (if applicable)
            if (!emptySelectedProps && agg is IConditionalPeriodAggregate condAggr)
            {
                // Conditions are checked only if the aggregate has not already been excluded. Only
                // ConditionProperties are tested here, not GlobalConditions.
                if (aggregateFilter ?? true)
                {
                    // If no conditions continue
                    if (condAggr.ConditionProperties?.Any() is true)
                    {
                        // Else filter by conditions
                        aggregateFilter = condAggr.ConditionProperties.All(list =>
                            list.All(condProp => ConditionPropertyInSelectedProperties(selProps, condProp, out _)));
                    }
                }
            }

            if (aggregateFilter ?? true)
            {
                result.Add(agg);
            }
            else
            {
                excludedAggregates.Add(agg);
            }
        }
        return result;
    }

    /// <summary>
    /// Names the column the base reader uses for the proportion.
    /// </summary>
    internal override string ProportionColumn => "Proportion";
}
