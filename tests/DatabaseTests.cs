/*
 * Integration tests for the program's database code: each test makes a fresh database, fills it
 * through the program's own layers and reads it back. Forest and result databases are built
 * through DBInfo and the EF Core contexts, and the older DataSet path through DBFactory and DBBase
 * writes into databases that the EF Core model made. Most theories run once on a SQLite file and
 * once on a PostgreSQL database, each named with a new Guid so that runs do not meet; cleanup in
 * finally removes them with drop. Other tests check the importers, the model's tables and keys,
 * connection validation, and the SQL Server connection strings that DBSql opens with, read by
 * reflection.
 */
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Imputation;
using Teldevex.Heureka.DomainLayer.Import.ClimateScenario;
using Xunit;

namespace PlanStart.Tests
{
    // The base layer's EF Core database code: forest and result databases made through the program's
    // DBInfo and DbInfoExtensions, as the select-database dialog and the new-project page make
    // them, on a SQLite file and on the PostgreSQL server that .ci/setup-postgres.sh starts.
    public class DatabaseTests
    {
        // Built as the configuration panels build them: the password is kept encrypted, and the
        // program decrypts it when it opens the database.
        private static string postgres(string database) => DbConnectionStringBuilder.Postgres(
            Environment.GetEnvironmentVariable("PLANSTART_PG_HOST") ?? "127.0.0.1", database, 0, "planstart", "planstart");

        /// <summary>
        /// Each call gives a new SQLite file in the temp folder, named after the test's purpose and
        /// a Guid.
        /// </summary>
        private static string sqlite(string name) =>
            DbConnectionStringBuilder.Sqlite(Path.Combine(Path.GetTempPath(), $"planstart-{name}-{Guid.NewGuid():N}.db"));

        /// <summary>
        /// The two engines that every theory runs on.
        /// </summary>
        public static TheoryData<DbProvider> Engines => new() { DbProvider.SQLite, DbProvider.PostgreSQL };

        /// <summary>
        /// A PostgreSQL database name is made lowercase, so it is the same whether or not it is
        /// quoted; the Guid's "N" form has no dashes.
        /// </summary>
        private static string newDb(DatabaseType type, DbProvider provider) =>
            provider == DbProvider.SQLite ? sqlite(type.ToString()) : postgres($"planstart_{type.ToString().ToLowerInvariant()}_{Guid.NewGuid():N}");

        // Npgsql's EnsureDeleted first ends the database's other sessions, which is refused for an
        // autovacuum worker (a superuser's) that a new database may have; DROP DATABASE stops such
        // a worker itself.
        private static void drop(DBInfo info)
        {
            // Pooled connections would stay open as sessions on the database and stop it from
            // being dropped.
            NpgsqlConnection.ClearAllPools();
            using var db = info.CreateContext();
            // SQLite and any other engine are removed by EnsureDeleted; only PostgreSQL takes the
            // path below.
            if (info.Provider != DbProvider.PostgreSQL)
            {
                db.Database.EnsureDeleted();
                return;
            }
            var connection = (NpgsqlConnection)db.Database.GetDbConnection();
            // A database cannot be dropped while connected to it, so the drop is sent through the
            // server's postgres database with the same host and login.
            using var server = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(connection.ConnectionString) { Database = "postgres" }.ConnectionString);
            server.Open();
            // The name is quoted so that it is used exactly as created.
            using var command = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{connection.Database}\"", server);
            command.ExecuteNonQuery();
        }

        [Theory]
        [MemberData(nameof(Engines))]
        public async Task ForestAndResultDatabasesAreCreatedAndAnAreaWithItsTreesReadsBack(DbProvider provider)
        {
            // Separate forest and result databases on the same engine.
            var forestInfo = new DBInfo(DatabaseType.ForestDb, provider, newDb(DatabaseType.ForestDb, provider));
            var resultInfo = new DBInfo(DatabaseType.ResultDb, provider, newDb(DatabaseType.ResultDb, provider));
            var forestDb = forestInfo.ConnectionString;
            var resultDb = resultInfo.ConnectionString;
            ForestDbContext forestContext() => forestInfo.CreateForestContext();
            ResultDbContext resultContext() => resultInfo.CreateResultContext();
            // The database does not exist until CreateDatabaseAsync makes it.
            Assert.False(forestInfo.DatabaseExists());
            try
            {
                // Fixed Guids let the test link the plot to the cell and the unit to the results,
                // and find them again.
                var areaGuid = Guid.NewGuid();
                var unitGuid = Guid.NewGuid();
                var plotGuid = Guid.NewGuid();
                using (var db = forestContext())
                {
                    await db.CreateDatabaseAsync();
                    // A plot with two trees; the second has no height, so that column must allow
                    // null.
                    db.ReferenceUnits.Add(new ReferenceUnitEntity
                    {
                        ReferenceUnitGuid = plotGuid,
                        PlotArea = 100f,
                        Trees = { new TreeEntity { TreeGuid = Guid.NewGuid(), Diameter = 21.5, Height = 18 }, new TreeEntity { TreeGuid = Guid.NewGuid(), Diameter = 30 } },
                    });
                    db.Areas.Add(new AreaEntity
                    {
                        AreaGuid = areaGuid,
                        Description = "North block",
                        TreatmentUnits =
                        {
                            new TreatmentUnitEntity
                            {
                                TreatmentUnitGuid = unitGuid,
                                Area = 12.5f,
                                Date = DateOnly.FromDateTime(new DateTime(2024, 6, 1)),
                                Cells = { new CellEntity { CellGuid = Guid.NewGuid(), ReferenceUnitGuid = plotGuid } },
                                InitialState_ForestData = new InitialState_ForestData { Volume = 180 },
                            },
                        },
                    });
                    // One SaveChanges writes the plot, the area, its unit, cell and initial forest
                    // data together.
                    await db.SaveChangesAsync();
                }
                // After the first save the database is reported as existing.
                Assert.True(forestInfo.DatabaseExists());

                using var forestRead = forestContext();
                // Two Include chains start from TreatmentUnits, one down to the trees and one to
                // the initial forest data, so that both are loaded.
                var area = await forestRead.Areas
                    .Include(a => a.TreatmentUnits).ThenInclude(t => t.Cells).ThenInclude(c => c.ReferenceUnit).ThenInclude(r => r.Trees)
                    .Include(a => a.TreatmentUnits).ThenInclude(t => t.InitialState_ForestData)
                    .SingleAsync(a => a.AreaGuid == areaGuid);
                var unit = Assert.Single(area.TreatmentUnits);
                Assert.Equal("North block", area.Description);
                Assert.Equal(12.5f, unit.Area);
                Assert.Equal(DateOnly.FromDateTime(new DateTime(2024, 6, 1)), unit.Date);
                Assert.Equal(180, unit.InitialState_ForestData.Volume);
                // The trees are ordered by diameter, since the database does not fix the order of
                // rows.
                var trees = Assert.Single(unit.Cells).ReferenceUnit.Trees.OrderBy(t => t.Diameter).ToList();
                Assert.Equal(new double?[] { 21.5, 30 }, trees.Select(t => t.Diameter));

                var simulationGuid = Guid.NewGuid();
                using (var db = resultContext())
                {
                    // UpdateIfNecessary builds the result schema in the new, empty database.
                    Teldevex.Heureka.BaseLayer.Database.DatabaseMaintenance.UpdateIfNecessary(db);
                    db.Simulations.Add(new SimulationEntity { SimulationGuid = simulationGuid, SimulationDescription = "Base" });
                    // A unit's results are keyed by simulation and treatment unit together.
                    db.TreatmentUnits.Add(new TreatmentUnitResultEntity { SimulationGuid = simulationGuid, TreatmentUnitGuid = unitGuid });
                    db.Results.Add(new ResultEntity
                    {
                        ResultGuid = 1, SimulationGuid = simulationGuid, TreatmentUnitGuid = unitGuid, Period = 2,
                        ResultTreatmentData = { new TreatmentDataEntity { RowNo = 0, Year = 2030 } },
                    });
                    db.SaveChanges();
                }
                using var resultRead = resultContext();
                // Only one result was stored, so Single with its three Includes reads it with its
                // simulation, unit and treatment rows.
                var result = resultRead.Results.Include(r => r.Simulation).Include(r => r.TreatmentUnit).Include(r => r.ResultTreatmentData).Single();
                Assert.Equal("Base", result.Simulation.SimulationDescription);
                Assert.Equal(unitGuid, result.TreatmentUnit.TreatmentUnitGuid);
                Assert.Equal(2030f, Assert.Single(result.ResultTreatmentData).Year);

                // The validator tells the kind of database from its tables: the forest database is
                // taken for a forest one and not a result one.
                var validator = ConnectionValidator.Create(provider, forestDb);
                Assert.True(validator.IsForestDb().Result);
                Assert.False(validator.IsResultDb().Result);
                Assert.True(ConnectionValidator.Create(provider, resultDb).IsResultDb().Result);
                // The required-table check of the configuration panels: a result database lacks the
                // forest tables, and having tables it is not taken for a new, empty one.
                Assert.True(validator.IsValid(new[] { "Area", "TreatmentUnit" }, false));
                Assert.False(ConnectionValidator.Create(provider, resultDb).IsValid(new[] { "Area" }, true));
            }
            finally
            {
                // Both databases are dropped even if an assertion failed.
                drop(forestInfo);
                drop(resultInfo);
            }
        }

        [Fact]
        public async Task ImportWithoutTheBundledDataFailsAndRemovesTheNewDatabase()
        {
            // The bundled data lies in ForestDB beside the program (here the test runner); a test that
            // puts it there for the import leaves it, so it is set aside for this test (over one that a run cut off left).
            var bundle = Path.Combine(System.Windows.Forms.Application.StartupPath, "ForestDB", "ForestDbDefaultData.db");
            // The bundled file is moved aside rather than deleted, so it can be put back in the
            // finally block.
            var aside = bundle + ".aside";
            // A leftover aside file from an earlier run is deleted first, since File.Move does not
            // overwrite.
            if (File.Exists(bundle)) { File.Delete(aside); File.Move(bundle, aside); }
            try
            {
                var forestInfo = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite, sqlite("import"));
                // The database is created first, so the test shows that the failed import removes
                // one that already existed.
                using (var db = forestInfo.CreateForestContext()) await db.CreateDatabaseAsync();

                var result = await DatabaseDataImporter.ImportData(forestInfo, includeDemoData: false);

                // The missing bundle is reported through the result, not thrown.
                Assert.False(result.IsSuccess);
                Assert.IsType<FileNotFoundException>(result.Error);
                // The new database is removed when the import fails.
                Assert.False(forestInfo.DatabaseExists());
            }
            finally
            {
                // The bundle is put back only if it was moved aside.
                if (File.Exists(aside)) File.Move(aside, bundle);
            }
        }

        // "Include demo data" (File › New, the database selection dialog): the sample data file, read from ForestDB
        // beside the program (here the test runner, where the program's copy is put), fills the new database.
        [Fact]
        public async Task ANewForestDatabaseWithDemoDataHoldsTheSampleAreasStandsPlotsAndTrees()
        {
            var bundle = Path.Combine(System.Windows.Forms.Application.StartupPath, "ForestDB", "ForestDbSampleData.db");
            // The sample file is read from the test's base directory and written beside the
            // program only when it is missing or different, so an up-to-date copy is left alone.
            var data = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ForestDB", "ForestDbSampleData.db"));
            Directory.CreateDirectory(Path.GetDirectoryName(bundle));
            if (!File.Exists(bundle) || !File.ReadAllBytes(bundle).SequenceEqual(data))
                File.WriteAllBytes(bundle, data);
            var forestInfo = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite, sqlite("demo"));
            try
            {
                var result = await DatabaseDataImporter.ImportData(forestInfo, includeDemoData: true);

                // On failure the assertion message shows the import's error.
                Assert.True(result.IsSuccess, result.Error?.ToString());
                using var db = forestInfo.CreateForestContext();
                // The sample data holds a single area, so Single reads it with its units, cells,
                // plots and trees.
                var area = db.Areas.Include(a => a.TreatmentUnits).ThenInclude(t => t.Cells).ThenInclude(c => c.ReferenceUnit).ThenInclude(r => r.Trees).Single();
                Assert.Equal("Sample area", area.Description);
                // Unit descriptions are sorted before comparing, since the read order is not
                // fixed.
                Assert.Equal(new[] { "1", "2", "3" }, area.TreatmentUnits.Select(u => u.Description).OrderBy(d => d));
                var plots = area.TreatmentUnits.SelectMany(u => u.Cells).Select(c => c.ReferenceUnit).ToList();
                // These counts of plots, trees and counties are those of the bundled sample file.
                Assert.Equal(6, plots.Count);
                Assert.Equal(30, plots.Sum(p => p.Trees.Count));
                Assert.Equal(31, db.Counties.Count());
            }
            finally
            {
                drop(forestInfo);
            }
        }

        [Fact]
        public void ForestDataIsCopiedIntoANewDatabaseParentsFirst()
        {
            var unitGuid = Guid.NewGuid();
            // Two separate SQLite files, the source and the target of the copy.
            using var src = ForestDbContextFactory.CreateDbContext(DbProvider.SQLite, sqlite("src"));
            using var dst = ForestDbContextFactory.CreateDbContext(DbProvider.SQLite, sqlite("dst"));
            src.CreateDatabase();
            // The site data belongs to the treatment unit, so it can only go in after its unit is
            // in the target.
            src.Areas.Add(new AreaEntity { AreaGuid = Guid.NewGuid(), TreatmentUnits = { new TreatmentUnitEntity { TreatmentUnitGuid = unitGuid, InitialState_SiteData = new InitialState_SiteData { SiteIndex = 24 } } } });
            src.SaveChanges();
            // The target gets its schema but no data before the copy.
            Teldevex.Heureka.BaseLayer.Database.DatabaseMaintenance.UpdateIfNecessary(dst);

            // The copy is asynchronous; Wait blocks this synchronous test until it ends.
            src.CopyDataTo(dst).Wait();

            // The site data reached the target with its value, which shows that the unit it
            // depends on was copied before it.
            Assert.Equal(24, dst.InitialState_SiteData.Single(s => s.TreatmentUnitGuid == unitGuid).SiteIndex);
            Assert.Equal(1, dst.Areas.Count());
            // Both files are removed at the end; an assertion that fails before this leaves them
            // in the temp folder.
            src.Database.EnsureDeleted();
            dst.Database.EnsureDeleted();
        }

        [Fact]
        public void EachEntityFamilyHasItsTableAndKey()
        {
            // The model is built from the context's configuration; reading it does not need tables
            // in the in-memory databases.
            using var forest = ForestDbContextFactory.CreateSqliteContext(":memory:");
            using var result = ResultDbContextFactory.CreateSqliteContext(":memory:");
            string table<T>(DbContext db) => db.Model.FindEntityType(typeof(T)).GetTableName();
            // Composite key columns are joined with commas in the key's own order.
            string key<T>(DbContext db) => string.Join(",", db.Model.FindEntityType(typeof(T)).FindPrimaryKey().Properties.Select(p => p.Name));

            Assert.Equal(("TreatmentUnit", "TreatmentUnitGuid"), (table<TreatmentUnitEntity>(forest), key<TreatmentUnitEntity>(forest)));
            Assert.Equal(("InitialState_SiteData", "TreatmentUnitGuid"), (table<InitialState_SiteData>(forest), key<InitialState_SiteData>(forest)));
            Assert.Equal(("GIS_Polygon", "Id"), (table<GIS_Polygon>(forest), key<GIS_Polygon>(forest)));
            // A table named in OnModelCreating keeps the name the older importers' SQL uses.
            Assert.Equal(("StandObjectTreatmentProposal", "StandObjectTreatmentProposalGuid"), (table<TreatmentProposalEntity>(forest), key<TreatmentProposalEntity>(forest)));
            Assert.Equal(("Result", "ResultGuid"), (table<ResultEntity>(result), key<ResultEntity>(result)));
            // Value rows are keyed by result and row number together.
            Assert.Equal(("ValueData", "ResultGuid,RowNo"), (table<ValueDataEntity>(result), key<ValueDataEntity>(result)));
            Assert.Equal(("TreatmentUnitResult", "SimulationGuid,TreatmentUnitGuid"), (table<TreatmentUnitResultEntity>(result), key<TreatmentUnitResultEntity>(result)));
        }

        [Fact]
        public void BadConnectionsFailValidationAndKeepTheirError()
        {
            // The test's own connection string with only the password changed.
            var wrongPassword = new NpgsqlConnectionStringBuilder(postgres("postgres")) { Password = "wrong" }.ConnectionString;
            var server = ConnectionValidator.Create(DbProvider.PostgreSQL, wrongPassword);
            // A bad login makes IsConnectionValid false and leaves the server's exception in
            // LastException; Exists is false as well.
            Assert.False(server.IsConnectionValid(true));
            Assert.IsType<PostgresException>(server.LastException);
            Assert.False(server.Exists());

            var missingFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "forest.db");
            // A SQLite file in a folder that does not exist.
            var file = ConnectionValidator.Create(DbProvider.SQLite, "Data Source=" + missingFolder);
            // The missing folder gives a DirectoryNotFoundException, and the check fails for both
            // values of its argument.
            Assert.False(file.IsConnectionValid(true));
            Assert.IsType<DirectoryNotFoundException>(file.LastException);
            Assert.False(file.IsConnectionValid(false));
            Assert.False(file.Exists());
            // An unknown provider is refused when the validator is made.
            Assert.Throws<ArgumentOutOfRangeException>(() => ConnectionValidator.Create(DbProvider.Unknown, "x"));
        }

        // A PostgreSQL connection kept with another port than the panel's default, opened again in the
        // select-database dialog's panel: the connection the panel hands back keeps that port.
        [Fact]
        public void AStoredPostgresConnectionKeepsItsPortInTheConfigurationPanel()
        {
            // The stored connection uses a port other than the panel's default.
            var stored = DbConnectionStringBuilder.Postgres(Environment.GetEnvironmentVariable("PLANSTART_PG_HOST") ?? "127.0.0.1", "forest", 5433, "planstart", "planstart");
            using var panel = new PostgresConfigurationPanel();
            panel.SetConnection(stored);
            // The port is read back from the connection string the panel returns.
            Assert.Equal(5433, new NpgsqlConnectionStringBuilder(panel.ConnectionString).Port);
        }

        // A SQL Server connection made through DBFactory keeps the server certificate check that its
        // connection string gives; it is not turned off for every connection. (SqlConnection itself
        // does not start under Mono, so the string DBSql opens with is read from its field.)
        [Fact]
        public void ASqlServerConnectionKeepsItsOwnServerCertificateSetting()
        {
            // The connection string is built with a final argument of true; the test checks that
            // DBSql opens with TrustServerCertificate still false.
            using var db = DBFactory.GetDB(DbProvider.MsSql, DbConnectionStringBuilder.SqlServer("dbserver", "forest", null, null, true));
            // The decrypted connection string is read from DBSql's private field.
            var opened = (string)typeof(DBSql).GetField("_decryptedConnectionString", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(db);
            Assert.False(new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(opened).TrustServerCertificate);
        }

        // A SQL Server login kept as the configuration panel keeps it, and one that DBSql builds itself (its list of
        // a server's databases), are opened through DBFactory with the password that was typed.
        [Fact]
        public void ASqlServerLoginIsOpenedWithTheTypedPassword()
        {
            // Opens the connection string through DBFactory and returns the password in the string
            // that DBSql would connect with.
            string opened(string connectionString)
            {
                using var db = DBFactory.GetDB(DbProvider.MsSql, connectionString);
                var field = typeof(DBSql).GetField("_decryptedConnectionString", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                return new Microsoft.Data.SqlClient.SqlConnectionStringBuilder((string)field.GetValue(db)).Password;
            }
            // A login kept as the configuration panel keeps it, and one that DBSql builds itself,
            // both come out with the typed password.
            Assert.Equal("secret", opened(DbConnectionStringBuilder.SqlServer("dbserver", "forest", "planner", "secret", false)));
            Assert.Equal("secret", opened(DBSql.BuildConnectionString("dbserver", "master", "planner", "secret")));
        }

        // A SQL Server login's connection string that DBSql builds parses back to its server, database, user and password.
        [Fact]
        public void ASqlServerLoginThatDBSqlBuildsParsesBackToItsPassword()
        {
            // The first element is the input; the other five are the method's out parameters,
            // which reflection writes back into the array.
            var parts = new object[] { DBSql.BuildConnectionString("dbserver", "forest", "planner", "secret"), null, null, null, null, null };
            typeof(DBSql).GetMethod("ParseConnectionString", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, parts);
            // The server, database, user and password come back as given, and the last out value
            // is false.
            Assert.Equal(new object[] { "dbserver", "forest", "planner", "secret", false }, parts.Skip(1));
        }

        // The climate scenario import, as the Import menu runs it: the older DataSet path through
        // DBFactory's DBBase (the adapters' "Table" mapping and their insert commands, one
        // transaction) into a forest database that the program's EF Core model made.
        [Theory]
        [MemberData(nameof(Engines))]
        public void AClimateScenarioImportLandsInTheForestDatabase(DbProvider provider)
        {
            var forestInfo = new DBInfo(DatabaseType.ForestDb, provider, newDb(DatabaseType.ForestDb, provider));
            using (var db = forestInfo.CreateForestContext())
            {
                // The forest schema comes from the EF Core model before the older DataSet code
                // writes into it.
                db.CreateDatabase();
            }
            try
            {
                // Two cells: the first has a row for each of two species, the second a single row.
                new ScenarioImporter().Import(scenarioFile("1;6400000;1500000;1.1;1;2;1.05;0.01;0.002", "1;6400000;1500000;1.1;2;2;1.02;0.02;0.003",
                    "2;6410000;1510000;1.2;1;1;1.1;0;0"), forestInfo, "RCP 4.5");

                using var forest = forestInfo.CreateForestContext();
                var scenario = Assert.Single(forest.Scenarios.ToList());
                Assert.Equal("RCP 4.5", scenario.Description);
                var cells = forest.ScenarioCells.ToList().OrderBy(c => c.North).ToList();
                // Cells are sorted by their north coordinate, and every cell belongs to the new
                // scenario.
                Assert.Equal(new double?[] { 6400000, 6410000 }, cells.Select(c => c.North));
                Assert.All(cells, c => Assert.Equal(scenario.ScenarioGuid, c.ScenarioGuid));
                var effects = forest.ScenarioBiomassEffects.ToList();
                // The first cell's two species rows keep their own a values, 1.05 and 1.02.
                Assert.Equal(new[] { 1.05, 1.02 }, effects.Where(e => e.ScenarioCellGuid == cells[0].ScenarioCellGuid).OrderBy(e => e.Species).Select(e => e.a));
                Assert.Equal(1.1, effects.Single(e => e.ScenarioCellGuid == cells[1].ScenarioCellGuid).a);

                // A line that does not parse rolls the whole second scenario back.
                Assert.ThrowsAny<Exception>(() => new ScenarioImporter().Import(scenarioFile("3;6420000;1520000;1.3;1;1;1;0;0", "4;north;1530000;1;1;1;1;0;0"), forestInfo, "broken"));
                using var after = forestInfo.CreateForestContext();
                // The failed import left no scenario and no cells of its own, only the first
                // import's rows.
                Assert.Single(after.Scenarios.ToList());
                Assert.Equal(2, after.ScenarioCells.Count());
            }
            finally
            {
                drop(forestInfo);
            }
        }

        // The stand register import's row (StandRegisterImporter) through the older DBBase layer:
        // its time stamp goes in as en-US text, which each engine takes as the register's date.
        [Theory]
        [MemberData(nameof(Engines))]
        public void AStandRegisterRowGivenItsTimeStampAsTextReadsBackItsDate(DbProvider provider)
        {
            var forestInfo = new DBInfo(DatabaseType.ForestDb, provider, newDb(DatabaseType.ForestDb, provider));
            using (var db = forestInfo.CreateForestContext())
                db.CreateDatabase();
            try
            {
                // A time stamp with whole minutes, which survives the text round trip.
                var stamp = new DateTime(2026, 12, 19, 13, 5, 0);
                using (var db = DBFactory.GetDB(forestInfo))
                {
                    db.Open();
                    // Parameters are named @p0 to @p5 and set in that order by SetParams.
                    var command = db.BuildCommand("INSERT INTO STANDREGISTER (Description, DataUsage, Note, CreatedDate, CreatedBy, Filename) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                        "@p0", "@p1", "@p2", "@p3", "@p4", "@p5");
                    // The time stamp goes in as en-US text, not as a DateTime value.
                    db.SetParams(command, "Register", 1, "", stamp.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")), "user", "stands.txt");
                    command.ExecuteNonQuery();
                }
                using var forest = forestInfo.CreateForestContext();
                // Each engine has turned the text back into the same DateTime.
                Assert.Equal(stamp, forest.StandRegisters.Single().CreatedDate);
            }
            finally
            {
                drop(forestInfo);
            }
        }

        // The imputation part's results (Tools > Impute), saved and removed through its DatabaseManager:
        // the adapter fills the rows already stored, then its insert and key-based delete commands
        // write only what changed.
        [Theory]
        [MemberData(nameof(Engines))]
        public void ImputationResultsAreSavedAndDeletedByKey(DbProvider provider)
        {
            var forestInfo = new DBInfo(DatabaseType.ForestDb, provider, newDb(DatabaseType.ForestDb, provider));
            using (var db = forestInfo.CreateForestContext())
            {
                db.CreateDatabase();
            }
            try
            {
                // The manager is given the same DBInfo as the EF Core contexts.
                var manager = new DatabaseManager(forestInfo);
                Guid standObject = Guid.NewGuid(), kept = Guid.NewGuid(), removed = Guid.NewGuid();
                var cells = new ImputationDataSet.StandObjectCellDataTable();
                // Two rows for the same stand object: the one kept and the one deleted below.
                cells.AddStandObjectCellRow(kept, standObject, Guid.NewGuid());
                cells.AddStandObjectCellRow(removed, standObject, Guid.NewGuid());
                // SaveResults returns the number of rows written, two.
                Assert.Equal(2, manager.SaveResults(cells));

                var toDelete = new ImputationDataSet.StandObjectCellDataTable();
                // The row to delete carries an empty Guid in its last column, so the match comes
                // from the other values, not from that one.
                toDelete.AddStandObjectCellRow(removed, standObject, Guid.Empty);
                // DeleteResults returns the number of rows deleted, one.
                Assert.Equal(1, manager.DeleteResults(toDelete));

                using var forest = forestInfo.CreateForestContext();
                var left = Assert.Single(forest.StandObjectCells.ToList());
                // Only the kept row is left, with its cell and stand object.
                Assert.Equal(kept, left.CellGuid);
                Assert.Equal(standObject, left.StandObjectGuid);
            }
            finally
            {
                drop(forestInfo);
            }
        }

        /// <summary>
        /// Builds the importer's input in memory: a header with semicolon-separated columns, then
        /// the given lines, each ended by a newline, encoded as ISO-8859-1.
        /// </summary>
        private static Stream scenarioFile(params string[] lines) =>
            new MemoryStream(System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes("CellId;North;East;TSChangeFactor;Species;SoilMoisture;A;B;C\n" + string.Join("\n", lines) + "\n"));
    }
}
