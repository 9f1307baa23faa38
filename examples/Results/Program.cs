// The result screens and the simulation commands (the domain layer's ResultHandling, ReportHandling, Diagram, GIS and
// habitat model, the treatment program generator run by its UI part's commands) in the window of the planning application they were made
// for, which is absent: PlanStart's start, the project named on the command line (one made in
// PlanStart, with stands in its analysis area), and one window whose menu runs the program's own
// commands and opens its result pages in tabs (OpenTabPageCommand into TabbedGroups, as the program
// opens pages). Without an argument it makes a small project of its own (ExampleProject.cs, shared
// with examples/TreatmentPrograms), runs the menu with the dialogs answered (ResultsScript.cs), prints
// what the screens show and exits.
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using PlanStart = Teldevex.Heureka.ApplicationLayer.PlanStart.Program;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.GIS.SpatialRelations;
using Teldevex.Heureka.DomainLayer.HabitatModel;
using Teldevex.Heureka.DomainLayer.HabitatModel.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ReportHandling.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI;

// As PlanStart's Main: its services, and its errors in its own dialog.
Application.EnableVisualStyles();
Application.ThreadException += (sender, e) => new ErrorDialog(e.Exception).ShowDialog();
PlanStart.StartServices();
var project = args.Length > 0 ? (Project)Service<IProjectService>.Get().LoadProject(Path.GetFullPath(args[0]), false, false, null, true) : ExampleProject.Create("Results", 1f, 1f, 2.25f);
var window = new ResultsWindow(project);
// The initial state pages and the map work on the project the manager is set to (set in the window's loop,
// so that a model's stop while it makes the initial state shows in the error dialog).
window.Shown += (s, e) => window.BeginInvoke(new Action(() =>
{
    Service<InitialStateManager>.Get().SetProject(project);
    if (args.Length == 0)
        new ResultsScript(window, project).Run();
}));
Application.Run(window);
PlanStart.Stop();

// The window: a menu of the commands, the pages in tabs and the commands' status line.
class ResultsWindow : Form
{
    public readonly MenuStrip Menu = new MenuStrip();
    public readonly TabbedGroups Tabs = new TabbedGroups { Dock = DockStyle.Fill, AtLeastOneLeaf = true };
    public readonly ToolStripStatusLabel Status = new ToolStripStatusLabel();

    public ResultsWindow(Project project)
    {
        Text = "Results - " + project.Name;
        Width = 1200;
        Height = 800;
        var analysis = project.GetItem<AnalysisArea>();
        var simulations = ResultConfiguration.GetResultConfiguration(project).SimulationManager;
        SetText status = text => Status.Text = text;
        add("Treatment programs",
            ("Generate treatment programs...", () => new GenerateTreatmentProgramsCommand(status, null)),
            ("Generate Monte Carlo treatment programs...", () => new GenerateMonteCarloProgramsCommand(status, null)),
            ("Generate predefined treatment programs...", () => new GeneratePredefinedTreatmentProgramsCommand(status, null, "PredefinedTPG")),
            ("Generate tactical treatment programs...", () => new GenerateTacticalTreatmentProgramCommand(simulations, status, null)),
            ("Generate programs based on a simulation...", () => new GenerateProgramsBasedOnOptimizationCommand(ResultType.Simulation, status, null)));
        add("Results",
            ("Initial state", () => new OpenTabPageCommand(Tabs, "Initial state", () => new InitialStateContainerControl(Service<InitialStateManager>.Get()))),
            ("Optimization results", () => new OpenTabPageCommand(Tabs, "Optimization results", () => new OptimizationResultContainerControl())),
            ("Tables and graphs", () => new OpenTabPageCommand(Tabs, "Tables and graphs", () => new ReportContainerControl(false))),
            ("Treatment programs...", () =>
            {
                // The simulations that hold treatment data, strategic or tactical, chosen in the program's dialog.
                using var dialog = new SelectSimulationDialog(simulations, typeof(Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentData)) { MultiSelect = true, ShowTacticalResults = true };
                return dialog.ShowDialog(this) == DialogResult.OK ? new AddTreatmentProgramPagesCommand(dialog.GetSelectedSimulations().ToList(), Tabs) : null;
            }),
            ("Alternative details...", () => new ViewAlternativeDetailsCommand(Tabs)),
            ("Forest data overview...", () => new ForestDataOverviewCommand(Tabs, "Forest data ")));
        add("Stands",
            ("Stand neighbourhood (50 m)", () => new StandNeighbourhoodCommand(analysis.ForestDb, analysis, 50)),
            ("Run habitat model...", () => new RunHabitatModelCommand()),
            ("Import habitat data...", () => new ImportHabitatDataCommand(ResultType.Optimization, simulations)));
        Controls.Add(Tabs);
        Controls.Add(Menu);
        Controls.Add(new StatusStrip { Items = { Status } });
        MainMenuStrip = Menu;
    }

    // A top menu whose items run their command as the program's main window does.
    private void add(string name, params (string Text, Func<ICommand> Command)[] items)
    {
        var menu = new ToolStripMenuItem(name);
        foreach (var item in items)
            menu.DropDownItems.Add(item.Text, null, (s, e) =>
            {
                if (item.Command() is ICommand command)
                    Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(command);
            });
        Menu.Items.Add(menu);
    }
}
