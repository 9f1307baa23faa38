/*
 * The result database of one project as the simulation manager, the simulations and the
 * optimizations see it: it lists the stored simulations and optimizations, answers their lookups
 * (treatment units, forest domains, last period, alternative and row) and writes what a
 * simulation buffered, in dependency order: the simulation row and its definitions first, then
 * treatment units, results with their tables, optimization rows and treatments. Each call opens
 * its own context on DbInfo, with the command timeout given at construction.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using System.Data;
using System.Data.Common;
using System.Linq.Expressions;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.BulkOperations;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;
using Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ResultDatabase;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// Each instance method that reaches the database builds a fresh context through createContext
    /// and disposes it before returning. Entities it hands back are therefore no longer tracked,
    /// and every update loads its row again by guid before changing it. Apart from the project guid
    /// and timeout fixed at construction, the only state shared between calls is the cached last
    /// result key, which is guarded by a lock. Writes that span several tables go through
    /// DbBulkOperation inside one transaction that is committed only after the last write. Unit
    /// lookups resolve a Monte Carlo child to its parent, but results, treatments and optimizations
    /// are read under the simulation's own guid.
    /// </summary>
    public class ResultDb
    {
        /// <summary>
        /// Treatments that take trees out of the stand; a unit counts as harvested when its chosen
        /// alternative has one of them.
        /// </summary>
        private const TreatmentType HarvestTreatments = TreatmentType.Thinning | TreatmentType.FinalFelling | TreatmentType.OtherFelling |
            TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey;

        /// <summary>
        /// The result types that simulations store, each in its own table: the program's generated results.
        /// </summary>
        private static readonly Lazy<List<Type>> GeneratedResultTypes = new(() =>
            TreatmentUnitResultAttribute.GetTypes(typeof(ResultDb).Assembly).Where(t => TreatmentUnitResultAttribute.GetAttribute(t).GeneratedResult).ToList());

        /// <summary>
        /// Filters the simulation and optimization lists to this project whenever showAllResults is
        /// false, and is handed to the conversion of optimization entities.
        /// </summary>
        private readonly Guid _projectGuid;
        /// <summary>
        /// Applied to every context that createContext builds. The static CheckDatabaseStructure
        /// opens its context directly and so does not get it.
        /// </summary>
        private readonly int _commandTimeout;

        /// <summary>
        /// Only stores its arguments and opens no connection, so a database that does not exist yet
        /// is first touched by InitializeDatabase or by a later call.
        /// </summary>
        public ResultDb(DBInfo targetDb, Guid projectGuid, int commandTimeout)
        {
            DbInfo = targetDb;
            _projectGuid = projectGuid;
            _commandTimeout = commandTimeout;
        }

        public DBInfo DbInfo { get; }

        /// <summary>
        /// Returns the same object as DbInfo under a second spelling, so callers using either name
        /// share one instance.
        /// </summary>
        public DBInfo DBInfo => DbInfo;

        public override string ToString() => DbInfo.ToString();

        /// <summary>
        /// Every caller disposes the context it gets with a using declaration, so no context
        /// outlives the method that asked for it.
        /// </summary>
        private ResultDbContext createContext()
        {
            var context = DbInfo.CreateResultContext();
            // Set on each new context, because the timeout belongs to the context and not to the
            // DBInfo it is created from.
            context.Database.SetCommandTimeout(_commandTimeout);
            return context;
        }

        #region structure

        /// <summary>
        /// Creates the database and its tables when they are missing; the project's entry then names it.
        /// </summary>
        public void InitializeDatabase()
        {
            using var context = createContext();
            context.CreateDatabase();
            // The flag is set only after CreateDatabase returns, so an exception there leaves the
            // flag as it was.
            DbInfo.IsDatabaseCreated = true;
        }

        /// <summary>
        /// Creates the database when it is missing and checks that it holds the tables other
        /// components require, by name.
        /// </summary>
        public static void CheckDatabaseStructure(DBInfo resultDb, DataTable[] requiredTables)
        {
            // Static, so it can be run on any DBInfo before a ResultDb exists for it. This also
            // means the command timeout of an instance does not apply here.
            using var context = resultDb.CreateResultContext();
            context.CreateDatabase();
            resultDb.IsDatabaseCreated = true;
            var connection = context.Database.GetDbConnection();
            // The connection is opened once here, so every count command below runs on it rather
            // than opening and closing its own connection.
            context.Database.OpenConnection();
            try
            {
                // Asked table by table, as ForestManager checks the forest database: SQLite has no "Tables" schema collection.
                foreach (var table in requiredTables)
                {
                    using var command = connection.CreateCommand();
                    // The condition 1 = 0 makes the count read no rows. The statement can
                    // therefore fail only because it cannot be run, for example when the table is
                    // absent.
                    command.CommandText = "SELECT COUNT(*) FROM " + table.TableName + " WHERE 1 = 0";
                    try
                    {
                        // The first table that fails stops the loop, so later tables in the array
                        // are not checked. An empty array only creates the database.
                        command.ExecuteScalar();
                    }
                    catch (DbException)
                    {
                        // Only a DbException is turned into this message; any other exception type
                        // passes through unchanged.
                        throw new HeurekaDBErrorException($"The result database lacks the table {table.TableName}.");
                    }
                }
            }
            finally
            {
                // Runs whether or not a table was missing, so the connection opened above is
                // always closed before the context is disposed.
                context.Database.CloseConnection();
            }
        }

        /// <summary>
        /// Writes a list of rows in one bulk insert; an empty list writes nothing.
        /// </summary>
        public static void BulkCopyTableToDb<T>(DbBulkOperation dbBulk, IList<T> rows) where T : class
        {
            // A null list and an empty list both skip the bulk call entirely, which lets callers
            // pass an optional table as null.
            if (rows != null && rows.Count > 0)
            {
                dbBulk.BulkInsert(rows);
            }
        }

        #endregion

        #region simulations

        /// <summary>
        /// The stored simulations, newest number first, without Monte Carlo children. Unless all
        /// results are shown, only the simulations of this project are listed.
        /// </summary>
        public ExtendedBindingList<Simulation> ExistingSimulations(SimulationManager simulationManager, SimulationType? simulationType, bool showAllResults)
        {
            using var context = createContext();
            // Children are excluded in the query itself, so they never reach memory; they are
            // listed through GetMonteCarloSimulations instead.
            var query = context.Simulations.Where(s => s.MonteCarloType != (int)MonteCarloType.MonteCarloChild);
            if (!showAllResults)
            {
                // The project filter also runs in SQL. With showAllResults true, every project's
                // parent simulations are returned.
                query = query.Where(s => s.ProjectGuid == _projectGuid);
            }
            var simulations = new ExtendedBindingList<Simulation>();
            // The type filter runs in memory after ToList, where a null simulationType keeps every
            // row. Sorting follows: simulations numbered 1, 3 and 2 come out as 3, 2, 1.
            foreach (var entity in query.ToList().Where(s => simulationType == null || s.SimulationType == (int)simulationType).OrderByDescending(s => s.SimNo))
            {
                simulations.Add(entity.ToDomain(simulationManager));
            }
            return simulations;
        }

        /// <summary>
        /// The Monte Carlo children of a simulation, in index order.
        /// </summary>
        public IList<Simulation> GetMonteCarloSimulations(SimulationManager simulationManager, SimulationType? simulationType, Guid parentSimulationGuid)
        {
            using var context = createContext();
            // Only the parent guid selects the rows; the project guid is not consulted. A parent
            // without children gives an empty list.
            return context.Simulations.Where(s => s.MonteCarloParentSimulation == parentSimulationGuid).ToList()
                .Where(s => simulationType == null || s.SimulationType == (int)simulationType)
                .OrderBy(s => s.MonteCarloIndex).Select(s => s.ToDomain(simulationManager)).ToList();
        }

        /// <summary>
        /// Gives a simulation read from the database the result types whose tables hold rows of it,
        /// and as its selected variables those whose columns hold a value of it (a species variable
        /// also under each species that has one), named as the simulation named them when it saved.
        /// </summary>
        internal void ReadResultTypes(Simulation simulation)
        {
            using var context = createContext();
            // The entity type of results, whose navigations lead to the table of each generated
            // result type and whose keys join those tables back to one simulation.
            var results = context.Model.FindEntityType(typeof(ResultEntity));
            // Builds a quoted table.column name from the model's mapping, so the SQL below follows
            // whatever table and column names the model configures.
            string column(IEntityType table, string property) => $"\"{table.GetTableName()}\".\"{table.FindProperty(property).GetColumnName()}\"";
            // Opened explicitly because commands are created on the raw connection, which the
            // context does not open for them.
            context.Database.OpenConnection();
            try
            {
                foreach (var type in GeneratedResultTypes.Value)
                {
                    // The mapping expression's body is a member access on results. Its member name
                    // picks the navigation, and the navigation's target is the table of this
                    // result type.
                    var table = results.FindNavigation(((MemberExpression)ResultDatabaseTableMapping.GetEntityTableExpression(type.Name).Body).Member.Name).GetTargetType();
                    var columns = table.GetProperties().ToList();
                    using var command = context.Database.GetDbConnection().CreateCommand();
                    // A nullable column counts its non-null values. A non-nullable column counts
                    // values other than 0, since NULLIF turns 0 into null, which COUNT skips.
                    var counts = columns.Select(c => c.IsNullable ? $"COUNT({column(table, c.Name)})" : $"COUNT(NULLIF({column(table, c.Name)}, 0))");
                    // One row comes back per type. Column 0 holds the number of this simulation's
                    // rows in the table, and each following column holds one count from the list
                    // above, in property order.
                    command.CommandText = $"SELECT COUNT(*), {string.Join(", ", counts)} FROM \"{table.GetTableName()}\" JOIN \"{results.GetTableName()}\" " +
                        $"ON {column(results, nameof(ResultEntity.ResultGuid))} = {column(table, nameof(ResultEntity.ResultGuid))} WHERE {column(results, nameof(ResultEntity.SimulationGuid))} = @simulation";
                    // The guid parameter is created through the provider's own type mapping, so it
                    // is compared in the same stored format EF Core uses for guid columns.
                    command.Parameters.Add(context.GetService<IRelationalTypeMappingSource>().FindMapping(typeof(Guid)).CreateParameter(command, "@simulation", simulation.SimulationGuid));
                    // Declared inside the loop body, so the reader is disposed at the end of each
                    // pass, including after continue, before the next command runs on the
                    // connection.
                    using var reader = command.ExecuteReader();
                    reader.Read();
                    // A table with no row for this simulation adds neither the type nor any of its
                    // variables.
                    if (Convert.ToInt64(reader.GetValue(0)) == 0)
                    {
                        continue;
                    }
                    // Once the type is known to hold rows, only columns whose count is above zero
                    // are kept. Index i + 1 skips the COUNT(*) in column 0, and lookups ignore
                    // case.
                    simulation.AddResultType(type);
                    // The column of a variable is named as the simulation reader names it, without underscores;
                    // a column without nulls (Treatment, RegenerationSpeciesGroup) holds 0 where nothing was written.
                    var stored = new HashSet<string>(columns.Where((c, i) => Convert.ToInt64(reader.GetValue(i + 1)) > 0).Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
                    // Treatment results and before-treatment results give different column names
                    // through SimulationReader, so the kind is taken from the type's attribute.
                    var resultType = TreatmentUnitResultAttribute.GetAttribute(type).TreatmentResult ? TreatmentUnitResultType.Treatment : TreatmentUnitResultType.Before;
                    bool isStored(string property, SpeciesGroupCode? species) =>
                        stored.Contains(SimulationReader.GetColumnName(property, species?.ToString(), resultType).Replace("_", ""));
                    foreach (var property in TreatmentUnitResultAttribute.GetBrowsableProperties(type))
                    {
                        // Filled only for species-collection properties. It holds every species
                        // whose own column for the property has a value; for any other property it
                        // stays empty.
                        var species = SpeciesCollection.Keys.Where(s => property.PropertyType == typeof(SpeciesCollection) && isStored(property.Name, s)).ToList();
                        // Example: a species property whose columns hold values for two species
                        // adds its plain name once, then one name per species, giving three names
                        // in total.
                        if (species.Count > 0 || isStored(property.Name, null))
                        {
                            // A species property is listed under its plain name as soon as any one
                            // species has a value, even when its column without a species is
                            // empty.
                            simulation.AddPropertyFromDb(property.DbName());
                        }
                        species.ForEach(s => simulation.AddPropertyFromDb(property.DbName(s)));
                    }
                }
            }
            finally
            {
                // Closed in finally, so an exception while reading a table still releases the
                // connection opened above.
                context.Database.CloseConnection();
            }
        }

        public int GetTotalNumberOfSimulations()
        {
            using var context = createContext();
            // Counts every row, across all projects and including Monte Carlo children, since no
            // filter is applied.
            return context.Simulations.Count();
        }

        public void SaveSimulationBase(Simulation simulation, IList<ForestDomainEntity> forestDomains, IList<UserResultDefinitionsEntity> userDefinitions,
            IList<ControlCategoryEntity> controlCategories, IList<ResultParameterEntity> parameters,
            IList<UserMortalityDefinitionEntity> mortalityClasses, IList<MortalitySpeciesEntity> mortalitySpecies)
        {
            using var context = createContext();
            // The project row, the simulation row and the definition tables are written inside
            // this transaction. Only the commit at the end makes them final.
            using var transaction = context.Database.BeginTransaction();
            var dbBulk = DbBulkOperation.Create(context);
            // The project row is inserted only the first time one of its simulations is saved;
            // later simulations of the same project reuse it.
            if (!context.Projects.Any(p => p.ProjectGuid == simulation.ProjectGuid))
            {
                dbBulk.SingleInsert(new ProjectEntity { ProjectGuid = simulation.ProjectGuid });
            }
            // The simulation row goes in before the definition tables, which belong to it, and
            // before any call to SaveSimulationData, which looks it up with Single.
            dbBulk.SingleInsert(toEntity(simulation, new SimulationEntity()));
            BulkCopyTableToDb(dbBulk, forestDomains);
            BulkCopyTableToDb(dbBulk, userDefinitions);
            BulkCopyTableToDb(dbBulk, controlCategories);
            BulkCopyTableToDb(dbBulk, parameters);
            BulkCopyTableToDb(dbBulk, mortalityClasses);
            BulkCopyTableToDb(dbBulk, mortalitySpecies);
            // If any insert above throws, this line is never reached and disposing the transaction
            // rolls it back.
            transaction.Commit();
        }

        /// <summary>
        /// Writes one batch of results. The simulation row gets the result count and number of
        /// periods the simulation has reached. A null optimization table writes no best programs.
        /// </summary>
        internal void SaveSimulationData(Simulation simulation, ICollection<ResultAggregate> results, IList<TreatmentUnitResultEntity> treatmentUnits,
            IList<SiteDataResultEntity> siteData, IList<StandObjectResultEntity> standObjectData, IList<TreatmentUnitExternalDataEntity> externalData,
            IList<OptimizationResultEntity> optimizationTable, IList<SimulationTreatmentEntity> simulationTreatments)
        {
            using var context = createContext();
            using var transaction = context.Database.BeginTransaction();
            var dbBulk = DbBulkOperation.Create(context);
            // Units and their site, stand object and external data are written before the results
            // and treatments that refer to them.
            BulkCopyTableToDb(dbBulk, treatmentUnits);
            BulkCopyTableToDb(dbBulk, siteData);
            BulkCopyTableToDb(dbBulk, standObjectData);
            BulkCopyTableToDb(dbBulk, externalData);
            // A result aggregate holds a result and its per-table rows, so those rows are
            // bulk-inserted through the aggregate's own extension.
            results.BulkInsertResultAggregates(dbBulk);
            BulkCopyTableToDb(dbBulk, optimizationTable);
            BulkCopyTableToDb(dbBulk, simulationTreatments);
            // Single throws unless SaveSimulationBase has already written exactly one row with
            // this guid.
            var entity = context.Simulations.Single(s => s.SimulationGuid == simulation.SimulationGuid);
            entity.ResultsCount = simulation.ResultsCount;
            // Both counts are copied from the simulation object after each batch, so the row
            // always shows how far the simulation had got at its last saved batch.
            entity.NoOfPlanningPeriods = simulation.NoOfPlanningPeriods;
            // SaveChanges runs before the commit so that the tracked update becomes part of the
            // same transaction as the bulk inserts.
            context.SaveChanges();
            transaction.Commit();
        }

        public void UpdateSimulationDescription(Simulation simulation, string description)
        {
            // Writes only the description column through updateSimulation; the Simulation object
            // itself is not changed here.
            updateSimulation(simulation, s => s.SimulationDescription = description);
        }

        public void UpdateSimulationReport(Simulation simulation, string reportData)
        {
            // Same path as the description: only the report column of the stored row changes.
            updateSimulation(simulation, s => s.ReportData = reportData);
        }

        private void updateSimulation(Simulation simulation, Action<SimulationEntity> update)
        {
            using var context = createContext();
            // The row is loaded and tracked in this new context, since no entity from an earlier
            // context is kept. Single throws when the guid matches no row.
            var entity = context.Simulations.Single(s => s.SimulationGuid == simulation.SimulationGuid);
            update(entity);
            // Only the properties that the action changed are sent in the update.
            context.SaveChanges();
        }

        /// <summary>
        /// Returns the entity it was given, so callers can pass a new SimulationEntity and insert
        /// the result directly. Every column of the row is set from the simulation.
        /// </summary>
        private static SimulationEntity toEntity(Simulation simulation, SimulationEntity entity)
        {
            entity.SimulationGuid = simulation.SimulationGuid;
            entity.ProjectGuid = simulation.ProjectGuid;
            entity.SimulationType = (int)simulation.SimulationType;
            entity.SimNo = simulation.SimulationNo;
            entity.SimDate = simulation.CreateDate;
            entity.SimulationDescription = simulation.Description;
            entity.ProjectDescription = simulation.ProjectDescription;
            entity.AreaDescription = simulation.AreaDescription;
            entity.StartYear = simulation.StartYear;
            entity.ReferenceYear = simulation.ReferenceYear;
            entity.ResultsCount = simulation.ResultsCount;
            entity.NoOfPlanningPeriods = simulation.NoOfPlanningPeriods;
            entity.DiscountRate = simulation.DiscountRate;
            entity.PeriodMidPoint = simulation.PeriodMidPoint;
            entity.ReportData = simulation.ReportData;
            entity.RandomSeed = simulation.RandomSeed;
            entity.MonteCarloType = (int)simulation.MonteCarloType;
            entity.MonteCarloIndex = simulation.MonteCarloIndex;
            entity.MonteCarloParentSimulation = simulation.ParentMonteCarloSimulationGuid;
            return entity;
        }

        /// <summary>
        /// A Monte Carlo child stores no units of its own; its parent's are read.
        /// </summary>
        private static Guid unitSimulationGuid(Simulation simulation) => simulation.ParentMonteCarloSimulationGuid ?? simulation.SimulationGuid;

        public int? GetNoOfTreatmentUnits(Simulation simulation)
        {
            using var context = createContext();
            var guid = unitSimulationGuid(simulation);
            // The count comes from the parent's units for a Monte Carlo child. Despite the
            // nullable return type, a value is always returned, 0 when there are no units.
            return context.TreatmentUnits.Count(t => t.SimulationGuid == guid);
        }

        public IList<Guid> GetTreatmentUnitGuids(Simulation simulation)
        {
            using var context = createContext();
            var guid = unitSimulationGuid(simulation);
            // Only the guid column is selected, so the unit rows are not loaded whole.
            return context.TreatmentUnits.Where(t => t.SimulationGuid == guid).Select(t => t.TreatmentUnitGuid).ToList();
        }

        public IList<(Guid treatmentUnitGuid, string description)> GetTreatmentUnitInformation(Simulation simulation)
        {
            using var context = createContext();
            var guid = unitSimulationGuid(simulation);
            // The anonymous type is projected in SQL and turned into tuples only after ToList,
            // because tuple literals cannot appear in an expression tree.
            return context.TreatmentUnits.Where(t => t.SimulationGuid == guid).Select(t => new { t.TreatmentUnitGuid, t.Description }).ToList()
                .Select(t => (t.TreatmentUnitGuid, t.Description)).ToList();
        }

        public IList<(Guid treatmentUnitGuid, string description, object[] additionals)> GetTreatmentUnitSpecificData(Simulation simulation,
            Func<TreatmentUnitResultEntity, object>[] additionals)
        {
            // Each unit gets one array in which element i holds additionals[i] applied to that
            // unit. The functions see the site, stand object and external data loaded by
            // LoadTreatmentUnits.
            return LoadTreatmentUnits(simulation).Select(t => (t.TreatmentUnitGuid, t.Description, additionals.Select(f => f(t)).ToArray())).ToList();
        }

        /// <summary>
        /// The units with their site, stand object and external data.
        /// </summary>
        public IList<TreatmentUnitResultEntity> LoadTreatmentUnits(Simulation simulation)
        {
            using var context = createContext();
            var guid = unitSimulationGuid(simulation);
            // The three related rows are loaded along with each unit. The context is disposed when
            // this returns, so the returned graph is complete and no longer tracked.
            return context.TreatmentUnits.Where(t => t.SimulationGuid == guid)
                .Include(t => t.SiteData).Include(t => t.StandObjectData).Include(t => t.ExternalData).ToList();
        }

        public void DeleteTreatmentUnitFromSimulation(Guid simulationGuid, Guid treatmentUnitGuid)
        {
            using var context = createContext();
            using var transaction = context.Database.BeginTransaction();
            // The guid is used as given, not resolved to a Monte Carlo parent, and each result is
            // loaded with every per-table row so they can be removed together.
            var results = context.Results.Where(r => r.SimulationGuid == simulationGuid && r.TreatmentUnitGuid == treatmentUnitGuid)
                .Include(r => r.ResultAlternativeSummaryData).Include(r => r.ResultBiomassData).Include(r => r.ResultCarbonAndNitrogenData)
                .Include(r => r.ResultDamageRiskData).Include(r => r.ResultDeadWoodData).Include(r => r.ResultEvenAgedData)
                .Include(r => r.ResultForestData).Include(r => r.ResultForestDomainData).Include(r => r.ResultGrowthData)
                .Include(r => r.ResultHarvestedWoodProduct).Include(r => r.ResultLandUseData).Include(r => r.ResultMortalityData)
                .Include(r => r.ResultRecreationData).Include(r => r.ResultSpeciesData).Include(r => r.ResultStatisticsData)
                .Include(r => r.ResultUserResultData).Include(r => r.ResultDiameterClassCuttingsData)
                .Include(r => r.ResultMortalityPerDiameterClassData).Include(r => r.ResultTreatmentData).Include(r => r.ResultValueData).ToList();
            foreach (var result in results)
            {
                // The single-row tables that a result may lack are left out when null before
                // removal, since RemoveRange takes only entities.
                context.RemoveRange(new object[] { result.ResultAlternativeSummaryData, result.ResultBiomassData, result.ResultCarbonAndNitrogenData,
                    result.ResultDamageRiskData, result.ResultDeadWoodData, result.ResultEvenAgedData, result.ResultForestData,
                    result.ResultForestDomainData, result.ResultGrowthData, result.ResultHarvestedWoodProduct, result.ResultLandUseData,
                    result.ResultMortalityData, result.ResultRecreationData, result.ResultSpeciesData, result.ResultStatisticsData,
                    result.ResultUserResultData }.Where(e => e != null));
                // The multi-row tables are removed as collections, which may be empty.
                context.RemoveRange(result.ResultDiameterClassCuttingsData);
                context.RemoveRange(result.ResultMortalityPerDiameterClassData);
                context.RemoveRange(result.ResultTreatmentData);
                context.RemoveRange(result.ResultValueData);
                // The result itself is marked for removal after its own table rows.
                context.Remove(result);
            }
            // The optimization choices and the treatment rows of this unit in this simulation are
            // removed without being loaded first.
            context.OptimizationResults.RemoveRange(context.OptimizationResults.Where(o => o.SimulationGuid == simulationGuid && o.TreatmentUnitGuid == treatmentUnitGuid));
            context.SimulationTreatments.RemoveRange(context.SimulationTreatments.Where(t => t.SimulationGuid == simulationGuid && t.TreatmentUnitGuid == treatmentUnitGuid));
            var unit = context.TreatmentUnits.Where(t => t.SimulationGuid == simulationGuid && t.TreatmentUnitGuid == treatmentUnitGuid)
                .Include(t => t.SiteData).Include(t => t.StandObjectData).Include(t => t.ExternalData).SingleOrDefault();
            // A missing unit still lets the deletion of its results, choices and treatments go
            // through.
            if (unit != null)
            {
                context.RemoveRange(new object[] { unit.SiteData, unit.StandObjectData, unit.ExternalData }.Where(e => e != null));
                context.Remove(unit);
            }
            // All removals are sent in this one SaveChanges, inside the transaction that the
            // commit below completes.
            context.SaveChanges();
            transaction.Commit();
        }

        public ISet<TreatmentManagement> GetManagementSystems(Simulation simulation)
        {
            using var context = createContext();
            // Distinct runs in SQL, and the cast to TreatmentManagement is applied in memory to
            // each stored value.
            return new HashSet<TreatmentManagement>(context.Results.Where(r => r.SimulationGuid == simulation.SimulationGuid)
                .Select(r => r.TreatmentSystem).Distinct().ToList().Select(s => (TreatmentManagement)s));
        }

        public Dictionary<int, string> GetForestDomains(Simulation simulation)
        {
            using var context = createContext();
            // Passes the simulation's own guid together with whether it is a Monte Carlo child,
            // and leaves it to the extension to pick the rows.
            return context.GetForestDomainsForSimulation(simulation.SimulationGuid, simulation.MonteCarloType == MonteCarloType.MonteCarloChild);
        }

        public IList<ControlCategoryEntity> LoadControlCategories(Simulation simulation)
        {
            using var context = createContext();
            // Ordered by ControlCategoryNo, so an index into the list follows the category
            // numbers.
            return context.ControlCategories.Where(c => c.SimulationGuid == simulation.SimulationGuid).OrderBy(c => c.ControlCategoryNo).ToList();
        }

        /// <summary>
        /// The descriptions of the simulation's user-defined results, in definition order.
        /// </summary>
        public string[] GetUserResultDefinitions(Simulation simulation)
        {
            using var context = createContext();
            // Only the descriptions are selected. An index into the array is the position after
            // sorting by DefinitionId, not the DefinitionId itself.
            return context.UserResultDefinitions.Where(d => d.SimulationGuid == simulation.SimulationGuid).OrderBy(d => d.DefinitionId)
                .Select(d => d.Description).ToArray();
        }

        /// <summary>
        /// -1 when the simulation has no results.
        /// </summary>
        public int GetLastPeriod(Guid simulationGuid)
        {
            using var context = createContext();
            // Delegates to the results extension, which gives the value for this guid only.
            return context.Results.GetLastPeriodForSimulation(simulationGuid);
        }

        /// <summary>
        /// -1 when the simulation has no results.
        /// </summary>
        public int GetLastAlternative(Guid simulationGuid)
        {
            using var context = createContext();
            // The max is taken over a nullable int so that an empty set gives null rather than an
            // exception. Alternatives 0, 1 and 2 give 2.
            return context.Results.Where(r => r.SimulationGuid == simulationGuid).Max(r => (int?)r.AlternativeNo) ?? -1;
        }

        /// <summary>
        /// The highest row number of the simulation's multi-row results (treatments, values,
        /// diameter classes); -1 when there is none.
        /// </summary>
        public int GetLastRow(Guid simulationGuid)
        {
            using var context = createContext();
            var results = context.Results.Where(r => r.SimulationGuid == simulationGuid);
            // Each of the four maxima is its own query and is null when its table has no rows.
            // Example: treatments up to 5, no value rows, diameter classes up to 7 and mortality
            // up to 3 give 7.
            return new[]
            {
                results.SelectMany(r => r.ResultTreatmentData).Max(t => (int?)t.RowNo),
                results.SelectMany(r => r.ResultValueData).Max(t => (int?)t.RowNo),
                results.SelectMany(r => r.ResultDiameterClassCuttingsData).Max(t => (int?)t.RowNo),
                results.SelectMany(r => r.ResultMortalityPerDiameterClassData).Max(t => (int?)t.RowNo)
            }.Max() ?? -1;
        }

        /// <summary>
        /// Guards the read and the increment of _lastResultId, so concurrent callers on one
        /// instance never get the same key.
        /// </summary>
        private readonly object _resultIdLock = new object();
        /// <summary>
        /// -1 means the database has not been read yet; any value from 0 up is the last key handed
        /// out.
        /// </summary>
        private long _lastResultId = -1;

        /// <summary>
        /// A new result key: one above the highest in the database on the first call, then one
        /// above the last handed out, since a simulation takes the keys of all its results before
        /// it saves them. Results of all simulations share the key.
        /// </summary>
        public long GetNextResultId()
        {
            lock (_resultIdLock)
            {
                if (_lastResultId < 0)
                {
                    // Read only once per instance. Later keys are counted up in memory without
                    // asking the database again.
                    using var context = createContext();
                    // An empty result table gives 0, so the first key handed out is 1; a highest
                    // key of 41 gives 42, then 43 on the next call.
                    _lastResultId = context.Results.Max(r => (long?)r.ResultGuid) ?? 0;
                }
                return ++_lastResultId;
            }
        }

        #endregion

        #region optimizations

        public IList<IOptimization> GetOptimizations(Simulation simulation, bool showAllResults)
        {
            // Filters by the simulation's guid alone, so a Monte Carlo child's optimizations are
            // found here too. The project filter still applies unless showAllResults is true.
            return getOptimizations(simulation.SimulationManager, s => s.SimulationGuid == simulation.SimulationGuid, showAllResults);
        }

        public IList<IOptimization> GetOptimizations(SimulationManager simulationManager, bool showAllResults)
        {
            // Lists the optimizations of every parent or stand-alone simulation; children are
            // reached through GetMonteCarloOptimizations.
            return getOptimizations(simulationManager, s => s.MonteCarloType != (int)MonteCarloType.MonteCarloChild, showAllResults);
        }

        public IList<IOptimization> GetOptimizations(SimulationManager simulationManager, SimulationType simulationType, bool showAllResults)
        {
            // The same as the overload above, restricted to one simulation type.
            return getOptimizations(simulationManager, s => s.SimulationType == (int)simulationType && s.MonteCarloType != (int)MonteCarloType.MonteCarloChild, showAllResults);
        }

        /// <summary>
        /// The optimizations of the Monte Carlo children of the parent optimization's simulation.
        /// </summary>
        public IList<IOptimization> GetMonteCarloOptimizations(SimulationManager simulationManager, IOptimization parentOptimization)
        {
            // Children are looked up by the parent optimization's simulation, so every
            // optimization of every child is returned, whichever parent optimization was passed.
            var parentGuid = parentOptimization.Simulation.SimulationGuid;
            using var context = createContext();
            // No project filter applies here. Each child is loaded with its optimizations in one
            // query.
            var children = context.Simulations.Where(s => s.MonteCarloParentSimulation == parentGuid).Include(s => s.Optimizations).ToList();
            // Each child is converted to a domain simulation once, and every optimization of that
            // child shares it.
            var simulations = children.Select(s => s.ToDomain(simulationManager)).ToList();
            // Each optimization is paired with its own child simulation by guid and then ordered
            // by the Monte Carlo index it exposes.
            return children.SelectMany(s => s.Optimizations, (s, o) => (IOptimization)new OptimizationDto(this, simulations.First(x => x.SimulationGuid == s.SimulationGuid), s, o))
                .OrderBy(o => o.MonteCarloIndex).ToList();
        }

        private IList<IOptimization> getOptimizations(SimulationManager simulationManager, System.Linq.Expressions.Expression<Func<SimulationEntity, bool>> filter, bool showAllResults)
        {
            using var context = createContext();
            // The filter arrives as an expression, so it is translated into SQL together with the
            // project filter that may follow.
            var query = context.Simulations.Where(filter);
            if (!showAllResults)
            {
                query = query.Where(s => s.ProjectGuid == _projectGuid);
            }
            // Ordering happens in memory on the domain objects. Pairs of simulation and
            // optimization numbers (2,1), (3,1) and (3,2) come out as (3,2), (3,1), (2,1).
            return query.Include(s => s.Optimizations).ToList().ToDomainOptimizations(this, simulationManager, _projectGuid)
                .OrderByDescending(o => o.SimulationNo).ThenByDescending(o => o.OptimizationNo).ToList();
        }

        public void SaveOptimization(Simulation simulation, IOptimization optimization)
        {
            using var context = createContext();
            // A single insert with no transaction of its own; the entity is built from both the
            // simulation and the optimization.
            DbBulkOperation.Create(context).SingleInsert(new OptimizationEntity().FromDomain(simulation, optimization));
        }

        public void SaveOptimizationFromSimulation(Simulation simulation, Guid optimizationGuid, string optimizationName)
        {
            using var context = createContext();
            // The same single insert, built from a guid and a name instead of an optimization
            // object.
            DbBulkOperation.Create(context).SingleInsert(new OptimizationEntity().FromDomain(simulation, optimizationGuid, optimizationName));
        }

        public void SaveOptimizationResult(Simulation simulation, IList<OptimizationResultEntity> optimizationResults)
        {
            using var context = createContext();
            // A null or empty list writes nothing.
            BulkCopyTableToDb(DbBulkOperation.Create(context), optimizationResults);
        }

        public void UpdateOptimizationDescription(IResultHeader optimization, string description)
        {
            using var context = createContext();
            // Single throws when no optimization row has this guid.
            context.Optimizations.Single(o => o.OptimizationGuid == optimization.Guid).Description = description;
            context.SaveChanges();
        }

        public void DeleteOptimization(IResultHeader optimization)
        {
            using var context = createContext();
            using var transaction = context.Database.BeginTransaction();
            // The optimization's results are removed along with the optimization row; an unknown
            // guid removes nothing and raises no error.
            context.OptimizationResults.RemoveRange(context.OptimizationResults.Where(o => o.OptimizationGuid == optimization.Guid));
            context.Optimizations.RemoveRange(context.Optimizations.Where(o => o.OptimizationGuid == optimization.Guid));
            context.SaveChanges();
            // Both removals are sent by the one SaveChanges above, so the commit makes them final
            // together.
            transaction.Commit();
        }

        /// <summary>
        /// The year of period 1 of the optimized simulation: below 5 when its periods are counted
        /// from their midpoints.
        /// </summary>
        public double GetYearAtPeriod1(IOptimization optimization)
        {
            using var context = createContext();
            var guid = optimization.Simulation.SimulationGuid;
            // The earliest year among the period 1 results of the optimized simulation; a
            // simulation with no period 1 rows, or only null years, gives 0.
            return context.Results.Where(r => r.SimulationGuid == guid && r.Period == 1).Min(r => r.PeriodYear) ?? 0;
        }

        /// <summary>
        /// The units that the optimization harvests up to and including maxPeriod, each with its
        /// harvested area and area factor: the unit's area and area factor times the proportion of
        /// its chosen alternatives that fell trees in those periods.
        /// </summary>
        public IDictionary<Guid, double[]> GetHarvestedTreatmentUnitsInOptimization(IOptimization optimization, int maxPeriod)
        {
            using var context = createContext();
            var simulationGuid = optimization.Simulation.SimulationGuid;
            // Only alternatives with a proportion above 0 count; a unit can appear here with
            // several alternatives that share its area.
            var chosen = context.OptimizationResults.Where(o => o.OptimizationGuid == optimization.Guid && o.Proportion > 0).ToList();
            // Treatments are read under the optimized simulation's own guid. The three columns are
            // loaded first, and the flag test runs in memory.
            var harvests = context.SimulationTreatments.Where(t => t.SimulationGuid == simulationGuid && t.Period <= maxPeriod)
                .Select(t => new { t.TreatmentUnitGuid, t.AlternativeNo, t.Treatment }).ToList()
                .Where(t => ((TreatmentType)t.Treatment & HarvestTreatments) != 0)
                .Select(t => (t.TreatmentUnitGuid, t.AlternativeNo)).ToHashSet();
            // Units are read under the parent for a Monte Carlo child, since a child stores none
            // of its own.
            var unitsGuid = unitSimulationGuid(optimization.Simulation);
            var units = context.TreatmentUnits.Where(t => t.SimulationGuid == unitsGuid).ToDictionary(t => t.TreatmentUnitGuid);
            var harvested = new Dictionary<Guid, double[]>();
            foreach (var alternative in chosen.Where(o => harvests.Contains((o.TreatmentUnitGuid, o.AlternativeNo))))
            {
                // The array is created the first time a unit shows up: index 0 holds the area and
                // index 1 the area factor.
                if (!harvested.TryGetValue(alternative.TreatmentUnitGuid, out var area))
                {
                    harvested[alternative.TreatmentUnitGuid] = area = new double[2];
                }
                units.TryGetValue(alternative.TreatmentUnitGuid, out var unit);
                // A unit of area 10 chosen with alternatives at 0.6 and 0.4 adds 10 when both
                // harvest, and 6 when only the first does.
                area[0] += (unit?.Area ?? 0) * alternative.Proportion;
                // The adjusted area factor is used when it has a value, the plain area factor
                // otherwise. A unit missing from units adds 0 to both, yet still gets its key.
                area[1] += (unit?.AdjustedAreaFactor ?? unit?.AreaFactor ?? 0) * alternative.Proportion;
            }
            return harvested;
        }

        #endregion

        #region habitat

        /// <summary>
        /// Writes a habitat simulation of an optimization: the simulation rows, their models and
        /// the models' mean habitat values per result, in one transaction. The rows carry their own
        /// keys; simulationGuid names the simulation whose results they rate.
        /// </summary>
        public void SaveHabitatResult(IList<HabitatSimulationEntity> habitatSimulations, IList<HabitatSimulationModelEntity> habitatSimulationModels,
            IList<HabitatSimulationResult> habitatSimulationResults, Guid simulationGuid)
        {
            using var context = createContext();
            // The habitat simulations, their models and the model results are written in that
            // order inside this one transaction.
            using var transaction = context.Database.BeginTransaction();
            var dbBulk = DbBulkOperation.Create(context);
            BulkCopyTableToDb(dbBulk, habitatSimulations);
            BulkCopyTableToDb(dbBulk, habitatSimulationModels);
            BulkCopyTableToDb(dbBulk, habitatSimulationResults);
            // A failing insert above skips this commit, so disposing the transaction rolls all
            // three tables back.
            transaction.Commit();
        }

        /// <summary>
        /// Deletes the habitat simulations whose column (the optimization guid when none is named)
        /// equals guid, with their models and results.
        /// </summary>
        public void DeleteHabitatData(Guid guid, System.Linq.Expressions.Expression<Func<HabitatSimulationEntity, Guid>> column = null)
        {
            // With no column given, rows are matched on their optimization guid.
            column ??= h => h.OptimizationGuid;
            // Rebuilds the column selector as column == guid on the selector's own parameter, so
            // EF Core translates the comparison to SQL. For example, h => h.HabitatSimulationGuid
            // deletes just that one simulation.
            var filter = System.Linq.Expressions.Expression.Lambda<Func<HabitatSimulationEntity, bool>>(
                System.Linq.Expressions.Expression.Equal(column.Body, System.Linq.Expressions.Expression.Constant(guid)), column.Parameters);
            using var context = createContext();
            // The models are loaded with each matched simulation so that they and their results
            // can be removed first.
            var simulations = context.HabitatSimulations.Where(filter).Include(h => h.HabitatSimulationModels).ToList();
            deleteHabitatModels(context, simulations.SelectMany(h => h.HabitatSimulationModels).ToList());
            context.HabitatSimulations.RemoveRange(simulations);
            // The results, models and simulations marked above are all deleted by this single
            // SaveChanges.
            context.SaveChanges();
        }

        /// <summary>
        /// Deletes the named habitat models, with their results, from the habitat simulations of
        /// the optimization guid; the simulations themselves stay.
        /// </summary>
        public void DeleteHabitatData(Guid guid, string[] modelNames)
        {
            using var context = createContext();
            // Only the keys are read, and the Contains below turns them into a list of values in
            // the model query.
            var simulationGuids = context.HabitatSimulations.Where(h => h.OptimizationGuid == guid).Select(h => h.HabitatSimulationGuid).ToList();
            deleteHabitatModels(context, context.HabitatSimulationModels
                .Where(m => simulationGuids.Contains(m.HabitatSimulationGuid) && modelNames.AsEnumerable().Contains(m.HabitatModelName)).ToList());
            context.SaveChanges();
        }

        private static void deleteHabitatModels(ResultDbContext context, IList<HabitatSimulationModelEntity> models)
        {
            // Results are matched through the model keys and removed without being loaded first.
            var modelGuids = models.Select(m => m.HabitatSimulationModelGuid).ToList();
            context.HabitatSimulationResults.RemoveRange(context.HabitatSimulationResults.Where(r => modelGuids.Contains(r.HabitatSimulationModelGuid)));
            // Only marks rows for removal; the caller's SaveChanges deletes them. An empty list
            // marks nothing.
            context.HabitatSimulationModels.RemoveRange(models);
        }

        #endregion
    }
}
