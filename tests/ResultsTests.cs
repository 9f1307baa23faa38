using System.Data;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;
using Xunit;

namespace PlanStart.Tests
{
    // The results part (005 ResultHandling, ReportHandling, Diagram, ValueModel): each job through
    // the classes its dialog or page runs.
    public class ResultsTests
    {
        // A report as the report folder stores it; the real ReportDefinition comes in with the
        // period aggregates it holds.
        [Serializable]
        private class Report : IReportDefinition, ICloneable
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public string Header { get; set; }
            public string Path { get; set; }
            public object Clone() => MemberwiseClone();
        }

        [Fact]
        public void ReportFolderSavesReadsCopiesAndDeletesReportFiles()
        {
            string directory = Path.Combine(Path.GetTempPath(), $"planstart-reports-{Guid.NewGuid():N}");
            var folder = ReportFolder.CreateEmpty(directory, null);
            var volume = new Report { Name = "Volume", Description = "Standing volume", Header = "Volume per period" };
            folder.Add(volume);
            folder.Save(volume);

            var reread = new ReportFolder(new DirectoryInfo(directory), new ReportFolder[0]);
            var stored = reread.ReportDefinitions.Single();
            Assert.Equal(("Volume", "Volume per period", Path.Combine(directory, "Volume")), (stored.Name, stored.Header, stored.Path));

            reread.Copy(stored, "Growth", "Copy");
            reread.Copy(stored, "Growth", "Second copy");
            Assert.Equal(new[] { "Growth", "Volume" }, new ReportFolder(new DirectoryInfo(directory), new ReportFolder[0]).ReportDefinitions.Select(r => r.Name).OrderBy(n => n));
            Assert.Equal("Copy", reread.ReportDefinitions.Single(r => r.Name == "Growth").Description);

            reread.Delete(stored);
            Assert.Equal(new[] { "Growth" }, new ReportFolder(new DirectoryInfo(directory), new ReportFolder[0]).ReportDefinitions.Select(r => r.Name));
            Assert.Throws<ArgumentException>(() => reread.Delete(stored));
        }

        [Fact]
        public void TheResultServiceChecksASqliteResultDatabaseTableByTableAndNamesAMissingOne()
        {
            // As the new project page hands the project its result database: the service checks the tables it was told.
            var info = new DBInfo(DatabaseType.ResultDb, DbProvider.SQLite,
                DbConnectionStringBuilder.Sqlite(Path.Combine(Path.GetTempPath(), $"planstart-result-{Guid.NewGuid():N}.db")));
            string held;
            using (var context = info.CreateResultContext())
            {
                context.CreateDatabase();
                held = context.Model.GetEntityTypes().First().GetTableName();
            }
            var service = new ResultService();
            service.AddRequiredResultsTables(new[] { new DataTable(held) });
            service.InitializeDatabase(info);
            service.AddRequiredResultsTables(new[] { new DataTable("NoSuchResultTable") });
            var e = Assert.Throws<HeurekaDBErrorException>(() => service.InitializeDatabase(info));
            Assert.Contains("NoSuchResultTable", e.Message);
        }
        [Fact]
        public void TheWizardsPriceListPageRefusesAnInvalidListAndASavedListBucksAsBefore()
        {
            // The new project wizard's price list page on a new project: Add, the user's prices,
            // then Save, which the wizard's Next calls.
            var project = new Project(null);
            var page = new ProjectPricelistsEditorControl(project);
            Pricelist list = page.AddPricelist();
            list.Name = "Mill";
            for (int d = 14; d <= 40; d += 2)
            {
                var pine = list.Timber[SpeciesGroupCode.Pine][d];
                (pine.ButtLogPrice, pine.MiddleLogPrice, pine.TopLogPrice) = (400 + 10 * d, 350 + 10 * d, 300 + 10 * d);
            }
            (list.Pulp.Pine, list.Pulp.Spruce) = (250, -1);
            Assert.False(page.Save(out string message));
            Assert.Contains("Mill:", message);
            Assert.Contains("Negative pulpwood price", message);

            list.Pulp.Spruce = 270;
            Assert.True(page.Save(out message));
            Assert.Null(message);
            Assert.Same(list, project.GetItems(typeof(Pricelist)).Single());

            // The bucking table: a larger pine is worth more per m3; a saved list reads back the same.
            list.Calculate();
            var region = Teldevex.Heureka.DomainLayer.ProductionModel.TaperEdgrenNylinder.EdgrenNylinderRegion.South;
            double small = list.GetBuckingResult(SpeciesGroupCode.Pine, region, 20, 18).ValuePerM3Fub;
            double large = list.GetBuckingResult(SpeciesGroupCode.Pine, region, 36, 26).ValuePerM3Fub;
            Assert.True(large > small && small > 0, $"{small} {large}");
            string file = Path.Combine(Path.GetTempPath(), $"planstart-{Guid.NewGuid():N}.Pricelist");
            list.Save(file);
            Pricelist read = Pricelist.Load(file);
            Assert.Equal(("Mill", large), (read.Name, read.GetBuckingResult(SpeciesGroupCode.Pine, region, 36, 26).ValuePerM3Fub));
            list.Timber[SpeciesGroupCode.Pine][36].ButtLogPrice = 900;
            Assert.False(list.IsPricelistCalculated());
        }

        [Fact]
        public void ADiagramOffersNoExcelExportWhereExcelIsNotInstalled()
        {
            // Mono has no COM activation: the diagram page hides its Excel item, as on a machine without Excel.
            using (var diagram = new Teldevex.Heureka.DomainLayer.Diagram.UI.DiagramControl())
            {
                var item = (System.Windows.Forms.ToolStripMenuItem)typeof(Teldevex.Heureka.DomainLayer.Diagram.UI.DiagramControl)
                    .GetField("openInExcelToolStripMenuItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(diagram);
                Assert.False(item.Available);
            }
        }
}
}
