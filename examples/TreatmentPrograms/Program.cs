// Treatment program generation (006's managers, as 023's commands run them once their dialogs are
// answered) on a project that PlanStart's own start and File › New would make: a new forest
// database on SQLite with its default data, a result database, one spruce stand of 2 ha with two
// trial series revisions. Runs the strategic generation, the Monte Carlo one (two runs) over five
// periods and the predefined programs of the revisions, and prints each program's standing volume
// per period and the volume cut.
using System.IO;
using PlanStart = Teldevex.Heureka.ApplicationLayer.PlanStart.Program;
using Teldevex.Heureka.BaseLayer.ComponentModel;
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
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;

PlanStart.StartServices();
var dir = Path.Combine(Path.GetTempPath(), "programs-example-" + Guid.NewGuid().ToString("N"));
var project = (Project)Service<IProjectService>.Get().NewProject(Path.Combine(dir, "Programs.HeuLTP"));
var forestFile = Path.Combine(dir, "Databases", "ForestDb.db");
Directory.CreateDirectory(Path.GetDirectoryName(forestFile));
using (var created = ForestDbContextFactory.CreateSqliteContext(forestFile))
    created.CreateDatabase();
var forestDb = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite, DbConnectionStringBuilder.Sqlite(forestFile)) { IsDatabaseCreated = true };
var imported = DatabaseDataImporter.ImportData(forestDb, false).Result;
if (!imported.IsSuccess) throw imported.Error;
var analysis = project.GetItem<AnalysisArea>();
analysis.ForestDb = forestDb;
var configuration = ResultConfiguration.GetResultConfiguration(project);
configuration.TargetDb = new DBInfo(DatabaseType.ResultDb, DbProvider.SQLite, DbConnectionStringBuilder.Sqlite(Path.Combine(dir, "Databases", "ResultDb.db")));
Service<IProjectService>.Get().ActiveProject = project;
ControlCategory.GetDefault(project).GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges = new SpeciesIntCollection(70);

// The stand: ten spruces on one plot, 60 years old, 20-29 cm and 18-22.5 m (the database keeps heights in dm).
using (var db = analysis.ForestDb.CreateForestContext())
{
    var plot = new ReferenceUnitEntity { ReferenceUnitGuid = Guid.NewGuid(), PlotArea = 100f, Latitude = 63, Altitude = 300, SiteIndex = 26, MeanAgeTotal = 60, Date = DateOnly.FromDateTime(new DateTime(2024, 6, 1)), CreatedDate = DateTime.Now };
    for (int i = 0; i < 10; i++)
        plot.Trees.Add(new TreeEntity { TreeGuid = Guid.NewGuid(), SpeciesCode = 20, Diameter = 20 + i, Height = 180 + 5 * i, Age = 60, OriginalId = i });
    db.ReferenceUnits.Add(plot);
    var unit = new TreatmentUnitEntity { TreatmentUnitGuid = Guid.NewGuid(), Area = 2f, Date = plot.Date, CreatedDate = DateTime.Now, Description = "1", Cells = { new CellEntity { CellGuid = Guid.NewGuid(), ReferenceUnitGuid = plot.ReferenceUnitGuid, DirectCountyCode = 5 } } };
    db.Areas.Add(new AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Block", TreatmentUnits = { unit } });
    db.SaveChanges();
}
// Its trial series: the stand as measured, and ten years later a final felling of half of each tree.
using (var db = analysis.ForestDb.CreateForestContext())
{
    var cell = db.Cells.Single();
    db.TrialSerieRevisions.Add(new TrialSerieRevisionEntity { TrialSerieGuid = Guid.NewGuid(), TreatmentUnitGuid = cell.TreatmentUnitGuid, RevisionNumber = 1, RevisionDate = new DateTime(2024, 6, 1) });
    var felling = new TrialSerieRevisionEntity { TrialSerieGuid = Guid.NewGuid(), TreatmentUnitGuid = cell.TreatmentUnitGuid, RevisionNumber = 2, RevisionDate = new DateTime(2034, 6, 1) };
    felling.TrialSerieTreatments.Add(new TrialSerieTreatmentEntity { TrialSerieTreatmentGuid = Guid.NewGuid(), ReferenceUnitGuid = cell.ReferenceUnitGuid, Treatment = (int)TreatmentType.FinalFelling });
    for (int i = 0; i < 10; i++)
        felling.TrialSerieTrees.Add(new TrialSerieTreeEntity { TrialSerieTreeGuid = Guid.NewGuid(), ReferenceUnitGuid = cell.ReferenceUnitGuid, TreeId = i, HarvestProportion = 0.5 });
    db.TrialSerieRevisions.Add(felling);
    db.SaveChanges();
}
var areas = analysis.GetRootAreas().ToList();
analysis.AddAreas(areas);
areas.ForEach(a => a.SelectAllTreatmentUnits());
analysis.PlanningHorizon = 5;
analysis.NumMonteCarloSimulations = 2;

// The standing volume as the result dialog's user would pick it.
var selected = new Dictionary<Type, IList<ResultProperty>>
{
    [typeof(ForestData)] = new List<ResultProperty> { ResultProperty.CreateResultProperty(typeof(ForestData), "Volume") },
    [typeof(TreatmentData)] = new List<ResultProperty> { ResultProperty.CreateResultProperty(typeof(TreatmentData), "VolumeCutTotal") },
};
var printed = new HashSet<Guid>();
run("Strategic treatment programs", s => new TreatmentProgramManager(project, analysis, s));
// As the Monte Carlo command: the simulation made is the header of the runs.
run("Monte Carlo treatment programs", s =>
{
    s.MonteCarloType = Teldevex.Heureka.DomainLayer.MonteCarlo.MonteCarloType.MonteCarloHeader;
    return new MonteCarloTreatmentProgramManager(project, analysis, s);
});
run("Predefined treatment programs", s => new PredefinedTreatmentProgramManager(project, analysis, s, new List<int>(), new HashSet<SpeciesGroupCode>()), SimulationType.PredefinedTreatments);

// As 023's commands run the job once their dialog is answered: a new strategic simulation, then the manager.
void run(string name, Func<Simulation, ILongRunningOperation> manager, SimulationType type = SimulationType.Strategic)
{
    var creator = new SimulationCreatorWorker(configuration.SimulationManager, type, selected, name);
    creator.DoWork();
    manager(creator.Simulation).DoWork();
    Console.WriteLine(name + ":");
    using var db = configuration.TargetDb.CreateResultContext();
    var runs = db.Results.Where(r => !printed.Contains(r.SimulationGuid)).Select(r => new { r.SimulationGuid, r.AlternativeNo, r.Period, r.ResultForestData.VolumeBefore, Cut = r.ResultTreatmentData.Sum(t => t.VolumeCutTotal) }).ToList().GroupBy(r => r.SimulationGuid).ToList();
    for (int i = 0; i < runs.Count; i++)
        foreach (var program in runs[i].GroupBy(r => r.AlternativeNo))
            Console.WriteLine($"  run {i + 1}, program {program.Key}: " + string.Join("  ", program.OrderBy(r => r.Period).Select(r => $"{r.Period}: {r.VolumeBefore:0} m3/ha" + (r.Cut > 0 ? $" (cut {r.Cut:0})" : ""))));
    printed.UnionWith(db.Results.Select(r => r.SimulationGuid).Distinct().ToList());
}
