// Treatment program generation (the treatment program generator's managers, as its UI part's commands run them once their dialogs are
// answered) on a project that PlanStart's own start and File › New would make (ExampleProject.cs,
// which examples/Results shares): one spruce stand of 2 ha, with two trial series revisions. Runs the
// strategic generation, the Monte Carlo one (two runs) over five periods and the predefined programs
// of the revisions, and prints each program's standing volume per period and the volume cut.
using PlanStart = Teldevex.Heureka.ApplicationLayer.PlanStart.Program;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;

PlanStart.StartServices();
var project = ExampleProject.Create("Programs", 2f);
var analysis = project.GetItem<AnalysisArea>();
var configuration = ResultConfiguration.GetResultConfiguration(project);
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

// As the UI part's commands run the job once their dialog is answered: a new strategic simulation, then the manager.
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
