using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Inventory;
using Teldevex.Heureka.DomainLayer.StratificationPackage;
using Teldevex.Heureka.DomainLayer.StratificationPackage.IO;
using Xunit;

namespace PlanStart.Tests
{
    // Inventory (018) and sample design (022): each job through the class its page, wizard or
    // dialog runs, on a SQLite forest database the program creates, with one stand register of two
    // stands ("1 1 1" and "1 2 1", named as the field file's map, department and unit ids).
    public class InventoryTests : IDisposable
    {
        // The forest model maps none of the tables 018's InventoryDb and 022's StratificationDb
        // read and write (Inventory, InvTreatmentUnit, ..., Stratification, Stratum, ...): a new
        // forest database has none of them. Asked of the forest database's owner (h40-forest).
        private const string NoInventoryTables = "the forest database has no inventory or sample design tables yet (ForestDbContext maps none)";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PlanStartInventory", Guid.NewGuid().ToString("N"));
        private readonly IServiceProvider _savedProvider = ServiceLocator.IsConfigured ? ServiceLocator.Provider : null;
        private readonly DBInfo _db;

        public InventoryTests()
        {
            Directory.CreateDirectory(_folder);
            // The sample design reads its stands through the forest service, as in the program.
            ServiceLocator.ConfigureRootProvider(new ServiceCollection().AddSingleton<ServiceManager>().BuildServiceProvider(), desktopMode: true);
            ServiceLocator.GetServiceManager().AddService(new ForestService());
            _db = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite, DbConnectionStringBuilder.Sqlite(Path.Combine(_folder, "forest.db")));
            using (var db = _db.CreateForestContext())
            {
                db.CreateDatabase();
                db.StandRegisters.Add(new StandRegisterEntity { StandRegisterId = 1, Description = "Register" });
                db.StandObjects.Add(new StandObjectEntity { StandObjectGuid = Guid.NewGuid(), StandRegisterId = 1, StandId = "1 1 1", TotalArea = 10, ProductiveArea = 9 });
                db.StandObjects.Add(new StandObjectEntity { StandObjectGuid = Guid.NewGuid(), StandRegisterId = 1, StandId = "1 2 1", TotalArea = 20, ProductiveArea = 18 });
                db.SaveChanges();
            }
        }

        public void Dispose()
        {
            ServiceLocator.ConfigureRootProvider(_savedProvider ?? new ServiceCollection().AddSingleton<ServiceManager>().BuildServiceProvider(), desktopMode: true);
            Directory.Delete(_folder, true);
        }

        // The sample design wizard's pages: stand register, the default domain's table with all
        // its cells in one new stratum, two sample stands allocated and drawn.
        private Stratification newSampleDesign()
        {
            var design = Stratification.NewStratification(_db, "tester");
            design.Description = "Design";
            design.StandRegisterId = 1;
            var domain = design.DomainList.Single();
            var stratum = domain.NewStratum();
            foreach (Cell cell in domain.Table)
            {
                cell.Stratum = stratum;
                stratum.AddCell(cell);
            }
            design.DesiredTotalNoOfSamples = 2;
            design.AllocateNoOfSampleStandsPerStratum(Stratification.AllocationMode.Proportional);
            Assert.True(design.IsSampleStandsPossible(out string message), message);
            design.SampleStands();
            return design;
        }

        /// <summary>
        /// Sample design (the start page's New, its wizard's pages): the default domain's table
        /// classes the stands by its conditions, every stand lands in a stratum and is sampled.
        /// </summary>
        [Fact]
        public void SampleDesign_EveryStandInAStratumAndSampled()
        {
            var design = newSampleDesign();
            Assert.Equal(2, design.Stands.Count);
            Assert.True(design.IsEveryStandAssigned());
            Assert.Equal(new[] { "1 1 1", "1 2 1" }, design.GetSampledStands().Select(s => s.Stand.StandId).OrderBy(s => s));

        }

        /// <summary>
        /// Import field data, reading alone (no inventory given): post types 1 to 7 of two stands
        /// are read without error; InventConfig.txt beside the file moves a field (the unit's area
        /// to empty columns, which its check then refuses); a record of an unknown post type is a
        /// row error naming it, and the other rows are still read.
        /// </summary>
        [Fact]
        public void FieldFile_PostTypesOneToSeven_InventConfigMovesAField_UnknownPostTypeIsARowError()
        {
            string file = Path.Combine(_folder, "field.txt");
            var none = new ReadOnlyCollection<InventoryStandObject>(new InventoryStandObject[0]);
            File.WriteAllLines(file, FieldFile());
            var importer = new InventDataImporter(null);
            importer.Import(file, null, Guid.Empty, none);
            Assert.False(importer.ImportErrors.HasErrors, importer.ImportErrors.ToString());
            Assert.Equal(2, importer.NumTreatmentUnitsImported);

            File.WriteAllLines(Path.Combine(_folder, "InventConfig.txt"), new[] { "[InventTreatmentUnit]", "Area = 90-93" });
            importer.Import(file, null, Guid.Empty, none);
            Assert.Contains("Invalid area", importer.ImportErrors.ToString());
            File.Delete(Path.Combine(_folder, "InventConfig.txt"));

            File.WriteAllLines(file, FieldFile().Concat(new[] { Record(Id(2, 1, 9)) }));
            importer.Import(file, null, Guid.Empty, none);
            Assert.Equal(1, importer.ImportErrors.Count);
            Assert.Contains("Unknown post type: 9", importer.ImportErrors.ToString());
            Assert.Equal(2, importer.NumTreatmentUnitsImported);
        }

        /// <summary>
        /// The inventory's round on the forest database, as its start page runs it: the sample
        /// design saved (wizard Finish) and to a .strat file, read back as a new design of the
        /// same strata; New inventory on it (one inventory stand a sample stand);
        /// Set up plots generated as the design gives them; Export for plot positioning; Import
        /// field data of the two stands; read back with its units and trees; Delete removes it.
        /// </summary>
        [Fact(Skip = NoInventoryTables)]
        public void Inventory_NewPlotsExportFieldDataAndDelete_OnTheForestDatabase()
        {
            var design = newSampleDesign();
            design.Save();
            string strat = Path.Combine(_folder, "design.strat");
            StratificationIOHandler.SaveStratificationToFile(design, strat);
            var loaded = StratificationIOHandler.LoadStratificationFromFile(strat, _db);
            Assert.NotEqual(design.Guid, loaded.Guid);
            Assert.Equal(("Design", 2), (loaded.Description, loaded.Stands.Count));
            Assert.Equal(design.Strata.Select(s => s.StratumNo), loaded.Strata.Select(s => s.StratumNo));
            // Sampled stands keep their stratum under its new key.
            Assert.NotEmpty(loaded.GetSampledStands());
            var inventory = Inventory.NewInventory(_db, "tester", "Inventory", design);
            inventory.Save();
            Assert.Equal(2, inventory.Stands.Count);

            new PlotManager(inventory, PlotManager.PlotManagerAction.AutoGenerate, null).DoWork();
            Assert.Equal(InventoryState.ReadyForInventory, inventory.State);
            string plots = Path.Combine(_folder, "plots.csv");
            new PlotManager(inventory, PlotManager.PlotManagerAction.Export, plots).DoWork();
            Assert.Equal(3, File.ReadAllLines(plots).Length);

            string file = Path.Combine(_folder, "field.txt");
            File.WriteAllLines(file, FieldFile());
            var importer = new InventDataImporter(_db);
            importer.Import(file, null, inventory.InventoryGuid, inventory.Stands);
            Assert.False(importer.ImportErrors.HasErrors, importer.ImportErrors.ToString());
            inventory.State = InventoryState.ReadyForCalibration;
            inventory.Save();
            inventory.ResetInitializedStatus();
            Assert.Equal(new[] { "1 1 1", "1 2 1" }, inventory.TreatmentUnits.Select(t => t.Description.Trim()).OrderBy(d => d));

            inventory.Delete();
            using (var db = new Microsoft.Data.Sqlite.SqliteConnection(_db.ConnectionString))
            {
                db.Open();
                var count = db.CreateCommand();
                count.CommandText = "SELECT (SELECT COUNT(*) FROM Inventory) + (SELECT COUNT(*) FROM InvTreatmentUnit) + (SELECT COUNT(*) FROM InvTree)";
                Assert.Equal(0L, count.ExecuteScalar());
            }
        }

        // A field record: each value right-aligned in its columns (1-based, inclusive).
        private static string Record(params (int from, int to, object value)[] fields)
        {
            var line = Enumerable.Repeat(' ', fields.Max(f => f.to)).ToArray();
            foreach (var (from, to, value) in fields)
                value.ToString().PadLeft(to - from + 1).CopyTo(0, line, from - 1, to - from + 1);
            return new string(line);
        }

        // Map 1, department (stand), unit 1, plot, post type.
        private static (int, int, object)[] Id(int department, int plot, int postType, params (int, int, object)[] fields) =>
            new (int, int, object)[] { (1, 6, 1), (7, 12, department), (13, 14, 1), (15, 17, plot == 0 ? "" : plot.ToString()), (18, 19, postType) }.Concat(fields).ToArray();

        // Two stands of one plot each: unit (1), plot (2), stems (3), sample tree (4), plant
        // data (5), main plants (6), bi plants (7).
        internal static IEnumerable<string> FieldFile()
        {
            foreach (int stand in new[] { 1, 2 })
            {
                yield return Record(Id(stand, 0, 1, (21, 22, 1), (23, 24, 10), (25, 26, 3), (31, 34, 1), (35, 38, 2), (39, 42, 1), (43, 46, 50), (47, 50, 60), (51, 54, 100), (59, 62, 1), (67, 72, "240601"), (73, 76, 17)));
                yield return Record(Id(stand, 1, 2, (20, 23, 1), (24, 26, 1), (33, 35, 40), (36, 38, 1), (51, 53, 2), (57, 59, 24), (60, 62, 1), (71, 75, 314), (107, 109, 4), (113, 115, 1), (116, 118, 1)));
                yield return Record(Id(stand, 1, 3, (20, 21, 1), (22, 23, 3), (24, 30, " 1 1200"), (31, 37, " 2 1180"), (38, 44, " 3 1150")));
                yield return Record(Id(stand, 1, 4, (20, 22, 1), (23, 25, 200), (26, 27, 1), (28, 28, 1), (29, 31, 180), (32, 34, 1), (35, 37, 38)));
                yield return Record(Id(stand, 1, 5, (20, 23, 1), (24, 26, 1)));
                yield return Record(Id(stand, 1, 6, (20, 21, 1), (22, 23, 1), (24, 28, " 2 30")));
                yield return Record(Id(stand, 1, 7, (20, 21, 1), (22, 23, 1), (24, 30, " 3 20  ")));
            }
        }
    }
}
