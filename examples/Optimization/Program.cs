// The optimization model job (019) as its host application starts it, as far as it runs here: the
// model manager loaded as the optimization service by PlanStart's start, a new project, the solver
// plug-ins as Settings › Optimization lists them and the LP solver a solve would use. A new model
// (ModelManager.CreateDefaultIOptimizationModel) checks each item's formula with the GOLD parser,
// whose grammar tables are not in the project, and the LP file is built by ZIMPL, which no
// registry serves (README): the example stops before the model and prints nothing of it.
using System.IO;
using PlanStart = Teldevex.Heureka.ApplicationLayer.PlanStart.Program;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;

PlanStart.StartServices();
var dir = Path.Combine(Path.GetTempPath(), "optimization-example-" + Guid.NewGuid().ToString("N"));
var projects = Service<IProjectService>.Get();
projects.ActiveProject = projects.NewProject(Path.Combine(dir, "Optimization.HeuLTP"));
var models = (ModelManager)Service<IOptimizationService>.Get();
Console.WriteLine($"{models.Name}: models in {models.GetDefaultModelFolder()}, built models in {models.CompiledModelDirectory}");
foreach (var solver in PluginLoader.GetPlugins<ISolver>().OrderBy(s => s.Name))
    Console.WriteLine($"  {solver.Name}: " + (solver.HasLicense ? "available" : "no licence"));
Console.WriteLine("LP solver of a solve: " + SolverManager.GetLpSolverName());
