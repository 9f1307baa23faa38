using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Xunit;

namespace PlanStart.Tests
{
    // The forest part (005 Forest, ForestDomainHandling, ForestDB, Import): each job through the
    // class its dialog or command runs, on a SQLite forest database the program creates.
    public class ForestTests
    {
        private static DBInfo newForestDb()
        {
            var info = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite,
                DbConnectionStringBuilder.Sqlite(Path.Combine(Path.GetTempPath(), $"planstart-forest-{Guid.NewGuid():N}.db")));
            using (var db = info.CreateForestContext()) db.CreateDatabaseAsync().Wait();
            return info;
        }

        private static Guid[] addStands(DBInfo info, params string[] standIds)
        {
            var units = standIds.Select(id => new TreatmentUnitEntity { TreatmentUnitGuid = Guid.NewGuid(), Description = id }).ToList();
            using (var db = info.CreateForestContext())
            {
                var area = new AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Area" };
                units.ForEach(area.TreatmentUnits.Add);
                db.Areas.Add(area);
                db.SaveChanges();
            }
            return units.Select(u => u.TreatmentUnitGuid).ToArray();
        }

        private static RetentionPatchLinkageImporter import(DBInfo info, params string[] lines)
        {
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, lines);
            var importer = new RetentionPatchLinkageImporter(file, info);
            importer.DoWork();
            File.Delete(file);
            return importer;
        }

        private static Guid? setAsideWithin(DBInfo info, Guid unit)
        {
            using var db = info.CreateForestContext();
            return db.TreatmentUnits.Single(t => t.TreatmentUnitGuid == unit).SetAsideWithinTreatmentUnit;
        }

        [Fact]
        public void AForestDatabaseTheProgramCreatesIsAcceptedAndOneWithoutItsTablesIsRefused()
        {
            var forest = newForestDb();
            var incomplete = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite,
                DbConnectionStringBuilder.Sqlite(Path.Combine(Path.GetTempPath(), $"planstart-incomplete-{Guid.NewGuid():N}.db")));
            using (var db = incomplete.CreateForestContext()) db.Database.EnsureCreated();
            using (var db = incomplete.CreateForestContext()) db.Database.ExecuteSqlRaw("DROP TABLE StandRegister");

            Assert.True(ForestManager.IsValidForestDb(forest));
            Assert.False(ForestManager.IsValidForestDb(incomplete));
        }

        [Fact]
        public void RetentionPatchLinksAreWrittenToTheParentAndBadRowsAreListed()
        {
            var info = newForestDb();
            var units = addStands(info, "A", "B", "C");

            var importer = import(info, "A;B", "X;B", "C;C", "A;B;C");

            Assert.Null(importer.ImportException);
            Assert.Equal(1, importer.NumberOfLinks);
            Assert.Equal(units[0], setAsideWithin(info, units[1]));
            Assert.Null(setAsideWithin(info, units[2]));
            Assert.Equal(new[] { "Row 2: Stand with id X could not be found", "Row 3: Parent and child can not be the same", "Row 4: Incorrect format" },
                importer.ErrorList);
        }

        [Fact]
        public void AnAmbiguousStandIdStopsTheImportAndWritesNothing()
        {
            var info = newForestDb();
            var units = addStands(info, "A", "B", "D", "D");

            var importer = import(info, "A;B", "D;A");

            Assert.NotNull(importer.ImportException);
            Assert.StartsWith("Error on line 2", importer.ImportException.Message);
            Assert.Equal(0, importer.NumberOfLinks);
            Assert.Null(setAsideWithin(info, units[1]));
        }
    }
}
