// The project the examples run on (examples/TreatmentPrograms, examples/Results compile this file): a
// project that PlanStart's own start and File › New would make, a new forest database on SQLite with
// its default data and a result database in the project's folder, a price list, with spruce stands in its analysis
// area, each of one plot (a tree plot, as a tree list gives it) of ten spruces, 60 years old, 20-29 cm and 18-22.5 m (the database keeps
// heights in dm), and a square polygon, side by side in a row.
using System.IO;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

static class ExampleProject
{
    // A new active project of the given stands (their area in ha), all chosen in its analysis area.
    public static Project Create(string name, params float[] stands)
    {
        var dir = Path.Combine(Path.GetTempPath(), name.ToLowerInvariant() + "-example-" + Guid.NewGuid().ToString("N"));
        var project = (Project)Service<IProjectService>.Get().NewProject(Path.Combine(dir, name + ".HeuLTP"));
        var forestFile = Path.Combine(dir, "Databases", "ForestDb.db");
        Directory.CreateDirectory(Path.GetDirectoryName(forestFile));
        using (var created = ForestDbContextFactory.CreateSqliteContext(forestFile))
            created.CreateDatabase();
        var forestDb = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite, DbConnectionStringBuilder.Sqlite(forestFile)) { IsDatabaseCreated = true };
        var imported = DatabaseDataImporter.ImportData(forestDb, false).Result;
        if (!imported.IsSuccess) throw imported.Error;
        var analysis = project.GetItem<AnalysisArea>();
        analysis.ForestDb = forestDb;
        ResultConfiguration.GetResultConfiguration(project).TargetDb = new DBInfo(DatabaseType.ResultDb, DbProvider.SQLite, DbConnectionStringBuilder.Sqlite(Path.Combine(dir, "Databases", "ResultDb.db")));
        Service<IProjectService>.Get().ActiveProject = project;
        // A price list, as File › New's price list page adds (Add) and keeps (Next) it.
        var pricelists = new Teldevex.Heureka.DomainLayer.ValueModel.UI.ProjectPricelistsEditorControl(project);
        pricelists.AddPricelist().Name = "Mill";
        if (!pricelists.Save(out string invalid)) throw new InvalidOperationException(invalid);
        // The legal minimum final felling ages are not among the program's files: the user's own.
        ControlCategory.GetDefault(project).GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges = new SpeciesIntCollection(70);

        using (var db = analysis.ForestDb.CreateForestContext())
        {
            var block = new AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Block" };
            double x = 0;
            for (int s = 0; s < stands.Length; s++)
            {
                var plot = new ReferenceUnitEntity { ReferenceUnitGuid = Guid.NewGuid(), PlotArea = 100f, PlotTypeCode = 1, Latitude = 63, Altitude = 300, SiteIndex = 26, MeanAgeTotal = 60, Date = DateOnly.FromDateTime(new DateTime(2024, 6, 1)), CreatedDate = DateTime.Now };
                for (int i = 0; i < 10; i++)
                    plot.Trees.Add(new TreeEntity { TreeGuid = Guid.NewGuid(), SpeciesCode = 20, Diameter = 20 + i, Height = 180 + 5 * i, Age = 60, OriginalId = i });
                db.ReferenceUnits.Add(plot);
                var unit = new TreatmentUnitEntity { TreatmentUnitGuid = Guid.NewGuid(), Area = stands[s], Date = plot.Date, CreatedDate = DateTime.Now, Description = (s + 1).ToString(), Cells = { new CellEntity { CellGuid = Guid.NewGuid(), ReferenceUnitGuid = plot.ReferenceUnitGuid, DirectCountyCode = 5 } } };
                block.TreatmentUnits.Add(unit);
                // Metre coordinates in the range of SWEREF 99 TM (the polygons carry no coordinate system).
                double side = Math.Sqrt(stands[s] * 10000);
                db.GIS_Polygons.Add(new GIS_Polygon { TreatmentUnitGuid = unit.TreatmentUnitGuid, Shape = new NetTopologySuite.Geometries.GeometryFactory().CreatePolygon(new[] { (0, 0), (1, 0), (1, 1), (0, 1), (0, 0) }.Select(c => new NetTopologySuite.Geometries.Coordinate(600000 + x + side * c.Item1, 7000000 + side * c.Item2)).ToArray()) });
                x += side;
            }
            db.Areas.Add(block);
            db.SaveChanges();
        }
        var areas = analysis.GetRootAreas().ToList();
        analysis.AddAreas(areas);
        areas.ForEach(a => a.SelectAllTreatmentUnits());
        return project;
    }
}
