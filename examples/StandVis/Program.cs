// The stand viewer (StandVis) as its (absent) application runs it: a project with one forest domain on
// the default control category, a spruce stand, and the viewer's TreatmentManager, which grows the
// stand a period (five years) at a time; prints the standing volume at the start and after each step.
using System.IO;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.StandVis;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

var services = new ServiceCollection();
services.AddSingleton<ServiceManager>();
ServiceLocator.ConfigureRootProvider(services.BuildServiceProvider(), desktopMode: true);
var projects = new ProjectService();
ServiceLocator.GetServiceManager().AddService(projects);
// The program's Main loads the control tables of its own assembly.
typeof(ControlTableManager).GetMethod("LoadControlTables", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(Assembly) }, null)
    .Invoke(null, new object[] { typeof(ControlTableManager).Assembly });

var project = (Project)projects.NewProject(Path.Combine(Path.GetTempPath(), "standvis-example-" + Guid.NewGuid().ToString("N"), "Stand.HeuLTP"));
// Its forest database, on SQLite, where the viewer looks for the stand's boundary.
var forestFile = Path.Combine(Path.GetDirectoryName(project.FileName), "ForestDb.db");
using (var created = ForestDbContextFactory.CreateSqliteContext(forestFile))
    created.CreateDatabase();
project.AddItem(new AnalysisArea { ForestDb = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite, DbConnectionStringBuilder.Sqlite(forestFile)) { IsDatabaseCreated = true } });
var category = ControlCategory.GetDefault(project);
category.GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges = new SpeciesIntCollection(70);
var domain = (project.GetItem<ForestDomainTemplate>() ?? new ForestDomainTemplate(project)).ForestDomains[0];
domain.ControlCategoryConnections.Add(new ControlCategoryConnection(category, domain, new List<Guid>()));
projects.ActiveProject = project;

var unit = new TreatmentUnit(5, 1.0, "Spruce stand");
var plot = new PredictionUnit(5, unit);
unit.PredictionUnits.Add(plot);
for (int i = 0; i < 10; i++)
    plot.Trees.Add(Tree.CreateTree(plot, SpeciesGroupCode.Spruce, 14 + i, 2, TreeType.Tree, TreeCategoryType.Tree, databaseOrigin: true));

// The viewer's 2D forest on the manager (as its window makes it) sets the stand up at period 0.
var manager = new TreatmentManager(unit, null);
new VisualForestManager(manager, null);
for (int period = 0; period <= 2; period++)
{
    if (period > 0)
        manager.Grow(false);
    Console.WriteLine($"Period {manager.TreatmentUnit.CurrentPeriod}: {manager.TreatmentUnit.Before.Volume:0.0} m3/ha");
}
