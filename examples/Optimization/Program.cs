// The optimization model job (the LP model management part) as its host application starts it, as far as it runs here: the
// model manager loaded as the optimization service by PlanStart's start, a new project, the solver
// plug-ins as Settings › Optimization lists them and the LP solver a solve would use. A new model
// (ModelManager.CreateDefaultIOptimizationModel) checks each item's formula with the GOLD parser,
// whose grammar tables are not in the project, and the LP file is built by ZIMPL, which no
// registry serves (README): of the model the example runs the spatial templates' data, which
// needs no formula, and prints where a new model stops.
using System.IO;
using PlanStart = Teldevex.Heureka.ApplicationLayer.PlanStart.Program;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.GIS.SpatialRelations;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;

PlanStart.StartServices();
var dir = Path.Combine(Path.GetTempPath(), "optimization-example-" + Guid.NewGuid().ToString("N"));
var projects = Service<IProjectService>.Get();
projects.ActiveProject = projects.NewProject(Path.Combine(dir, "Optimization.HeuLTP"));
var models = (ModelManager)Service<IOptimizationService>.Get();
Console.WriteLine($"{models.Name}: models in {models.GetDefaultModelFolder()}, built models in {models.CompiledModelDirectory}");
foreach (var solver in PluginLoader.GetPlugins<ISolver>().OrderBy(s => s.Name))
    Console.WriteLine($"  {solver.Name}: " + (solver.HasLicense ? "available" : "no licence"));
Console.WriteLine("LP solver of a solve: " + SolverManager.GetLpSolverName());

// The spatial constraint templates' data on stands the example makes: three 1 ha squares in a row with
// their polygons and a strategic simulation of them, the borders they share as Tools › Update shape
// border measures them (AdjacenciesCalculator), and the common border length parameter that
// AddCommonBorderLengthCommand puts in a model, reading them for the model's simulation.
var project = (Project)projects.ActiveProject;
var analysis = project.GetItem<AnalysisArea>();
var forestFile = Path.Combine(dir, "Databases", "ForestDb.db");
Directory.CreateDirectory(Path.GetDirectoryName(forestFile));
using (var created = ForestDbContextFactory.CreateSqliteContext(forestFile))
    created.CreateDatabase();
analysis.ForestDb = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite, DbConnectionStringBuilder.Sqlite(forestFile)) { IsDatabaseCreated = true };
var imported = DatabaseDataImporter.ImportData(analysis.ForestDb, false).Result;
if (!imported.IsSuccess) throw imported.Error;
var configuration = ResultConfiguration.GetResultConfiguration(project);
configuration.TargetDb = new DBInfo(DatabaseType.ResultDb, DbProvider.SQLite, DbConnectionStringBuilder.Sqlite(Path.Combine(dir, "Databases", "ResultDb.db")));
ControlCategory.GetDefault(project).GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges = new SpeciesIntCollection(70);
using (var db = analysis.ForestDb.CreateForestContext())
{
    var block = new AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Block" };
    for (int s = 0; s < 3; s++)
    {
        var plot = new ReferenceUnitEntity { ReferenceUnitGuid = Guid.NewGuid(), PlotArea = 100f, Latitude = 63, Altitude = 300, SiteIndex = 26, MeanAgeTotal = 60, Date = DateOnly.FromDateTime(new DateTime(2024, 6, 1)), CreatedDate = DateTime.Now };
        for (int i = 0; i < 10; i++)
            plot.Trees.Add(new TreeEntity { TreeGuid = Guid.NewGuid(), SpeciesCode = 20, Diameter = 20 + i, Height = 180 + 5 * i, Age = 60, OriginalId = i });
        db.ReferenceUnits.Add(plot);
        var unit = new TreatmentUnitEntity { TreatmentUnitGuid = Guid.NewGuid(), Area = 1f, Date = plot.Date, CreatedDate = DateTime.Now, Description = "Stand " + (s + 1), Cells = { new CellEntity { CellGuid = Guid.NewGuid(), ReferenceUnitGuid = plot.ReferenceUnitGuid, DirectCountyCode = 5 } } };
        block.TreatmentUnits.Add(unit);
        db.GIS_Polygons.Add(new GIS_Polygon { TreatmentUnitGuid = unit.TreatmentUnitGuid, Shape = new NetTopologySuite.Geometries.GeometryFactory().CreatePolygon(new[] { 0, 1, 1, 0, 0 }.Select((x, k) => new NetTopologySuite.Geometries.Coordinate(100 * (s + x), 100 * (k == 2 || k == 3 ? 1 : 0))).ToArray()) });
    }
    db.Areas.Add(block);
    db.SaveChanges();
}
var areas = analysis.GetRootAreas().ToList();
analysis.AddAreas(areas);
areas.ForEach(a => a.SelectAllTreatmentUnits());
analysis.PlanningHorizon = 2;
var creator = new SimulationCreatorWorker(configuration.SimulationManager, SimulationType.Strategic, new Dictionary<Type, IList<ResultProperty>>(), "Stands");
creator.DoWork();
((ILongRunningOperation)new TreatmentProgramManager(project, analysis, creator.Simulation)).DoWork();
var stands = analysis.Areas.SelectMany(a => a.AllTreatmentUnits).ToList();
new AdjacenciesCalculator(analysis.ForestDb, stands, true).DoWork();
var model = new Model(true) { Simulations = new List<Simulation> { creator.Simulation } };
var borders = new CommonBorderLengthParameter(model) { Name = "commonBorderLength" };
model.Parameters.Add(borders);
Func<object, string> stand = guid => stands.Single(u => u.TreatmentUnitGuid == (Guid)guid).Description;
Console.WriteLine("Model parameter " + borders.Name + ": " + string.Join(", ", borders.Select(row => $"{stand(row[0])} - {stand(row[1])}: {borders.GetValue(row)} m").OrderBy(t => t)));

// A new model, as the model manager's New model command and the model wizard make it: its default items are checked by the
// GOLD parser, whose grammar tables are not in the project (README), and the example stops there.
try { new Model(); }
catch (Exception e) { Console.WriteLine("A new model stops where its ZIMPL grammar is loaded: " + (e.InnerException ?? e).Message.Split('\n')[0]); }
