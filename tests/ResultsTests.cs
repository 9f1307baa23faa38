using System.Data;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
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
}
}
