using System.IO;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Xunit;

namespace PlanStart.Tests
{
    // The LP model management part's solvers as PlanStart reaches them: Tools › Settings › Optimization lists the solver
    // plug-ins that have a licence, and the solver chosen there solves the LP file of a model.
    public class OptimizationTests : ProgramHarness
    {
        [Fact]
        public void SettingsOptimizationListsTheLicensedSolversAndKeepsTheChoice()
        {
            string[] solvers = null;
            Step = () =>
            {
                var dialog = Open<Teldevex.Heureka.BaseLayer.AppSettings.UI.AppSettingsDialog>();
                if (dialog == null)
                    return false;
                var categories = Find<ListBox>(dialog).Single();
                if (solvers == null)
                {
                    categories.SelectedIndex = categories.Items.Cast<object>().ToList().FindIndex(c => categories.GetItemText(c) == "Optimization");
                    var combo = Find<ComboBox>(dialog).SingleOrDefault(c => c.Name == "_selectSolverComboBox");
                    if (combo == null)
                        return false;
                    solvers = combo.Items.Cast<object>().Select(combo.GetItemText).ToArray();
                    // The user picks lp_solve and saves the settings.
                    combo.SelectedIndex = Array.IndexOf(solvers, "LpSolve");
                }
                Post(dialog, () => Find<Button>(dialog).Single(b => b.Name == "_okButton").PerformClick());
                return true;
            };
            string before = ModelManager.Configuration.GetString("SolverName", "");
            Click(Menu("Tools"), "settingsToolStripMenuItem1");
            string chosen = SolverManager.GetLpSolverName();
            ModelManager.Configuration.SetString("SolverName", before);
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            // lp_solve (served here) and the default CoinOR; the commercial solvers have no licence.
            Assert.Contains("LpSolve", solvers);
            Assert.Contains("CoinOR CBC/CLP", solvers);
            Assert.DoesNotContain(solvers, s => s.StartsWith("Gurobi") || s.StartsWith("Mosek") || s == "CPLEX" || s.StartsWith("FICO"));
            Assert.True(SolverManager.IsAvailable("LpSolve"));
            Assert.False(SolverManager.IsAvailable("Gurobi 12.0"));
            // A solve takes the solver chosen there.
            Assert.Equal("LpSolve", chosen);
        }

        [Fact]
        public void LpSolveSolvesTheModelsLpFile()
        {
            // max 3x + 2y  st  x + y <= 4, x + 3y <= 6, x <= 3: the corner x = 3, y = 1 gives 11.
            string lp = Path.Combine(Folder, "TempOptFile.lp");
            File.WriteAllText(lp, "/* objective */ max: 3x + 2y;\nc1: x + y <= 4;\nc2: x + 3y <= 6;\nc3: x <= 3;\n");
            // The plug-in chosen by name, re-created on the LP file as SolverManager does.
            var plugin = PluginLoader.GetPlugin<ISolver>("LpSolve");
            var solver = (ISolver)Activator.CreateInstance(plugin.GetType(), lp);
            solver.TimeLimit = 60;

            SolverResult result = solver.Solve();

            Assert.Equal(SolverStatus.Optimal, result.SolverStatus);
            Assert.Equal(11, result.Variables.First().Value, 6);
            Assert.Equal(3, result.Variables["x"], 6);
            Assert.Equal(1, result.Variables["y"], 6);
            Assert.Equal(2, result.NumberOfVariables);
            Assert.Equal(3, result.NumberOfConstraints);

            // An infeasible model is reported so, with no values.
            File.WriteAllText(lp, "max: x;\nc1: x >= 2;\nc2: x <= 1;\n");
            result = ((ISolver)Activator.CreateInstance(plugin.GetType(), lp)).Solve();
            Assert.Equal(SolverStatus.Infeasible, result.SolverStatus);
            Assert.False(result.Feasible);
        }

        // A stop asked of CPLEX or MOSEK (SolverManager's Abort) after the plug-in is re-created on the
        // LP file but before its solve has begun (the model still being read): the request is
        // accepted, where it ended in a NullReferenceException.
        [Fact]
        public void AnAbortBeforeTheSolveHasBegunIsAccepted()
        {
            string lp = Path.Combine(Folder, "TempOptFile.lp");
            foreach (var name in new[] { "CPLEX", "Mosek 7", "Mosek 8.1" })
            {
                var plugin = PluginLoader.GetPlugin<ISolver>(name);
                var solver = (ISolver)Activator.CreateInstance(plugin.GetType(), lp);
                Assert.True(solver.Abort(), name);
            }
        }

        // SCIP chosen as solver, where its run prints no status line (a failed start; here an
        // executable that prints nothing): the solve ends with an undefined result, not a crash.
        [Fact]
        public void ScipSoplexRunWithoutAStatusLineGivesAnUndefinedResult()
        {
            string lp = Path.Combine(Folder, "TempOptFile.lp");
            File.WriteAllText(lp, "max: x;\nc1: x <= 3;\n");
            var plugin = PluginLoader.GetPlugin<ISolver>("ScipSoplex");
            var solver = (ISolver)Activator.CreateInstance(plugin.GetType(), lp, Folder);
            string before = ModelManager.Configuration.GetString("ScipExecutable", "");
            bool shown = ModelManager.Configuration.GetBoolean("ShowScipOutput", true);
            ModelManager.Configuration.SetString("ScipExecutable", "/bin/true");
            // Output hidden: the pane would be written from the output thread while this (the
            // window's) thread waits for SCIP to end.
            ModelManager.Configuration.SetBoolean("ShowScipOutput", false);
            SolverResult result;
            try
            {
                plugin.GetType().GetMethod("LoadSettings").Invoke(solver, new object[] { ModelManager.Configuration });
                result = solver.Solve();
            }
            finally
            {
                ModelManager.Configuration.SetString("ScipExecutable", before);
                ModelManager.Configuration.SetBoolean("ShowScipOutput", shown);
            }
            Assert.Equal(SolverStatus.Undefined, result.SolverStatus);
            Assert.False(result.Feasible);
        }

        // A data source parameter over the periods 1..3 whose rows hold period 4 too: writing its
        // file stops with an error naming the parameter, where the file was left empty and the
        // model built as if the parameter had no data.
        [Fact]
        public void AParameterRowOutsideItsSetStopsTheModelBuild()
        {
            var periods = new DatabaseSet("Periods", "p") { DataMode = DataMode.SpannedInteger, SpanFrom = 1, SpanTo = 3 };
            periods.PopulateData();
            var table = new System.Data.DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Period", typeof(int));
            table.Columns.Add("Volume", typeof(double));
            table.Rows.Add(1, 2, 150.0);
            table.Rows.Add(2, 4, 90.0);
            var parameter = new TableParameter(table);
            parameter.Sets.Add(periods.DefaultIndex);
            // A model holding only the set: Model's constructor reads the entry assembly, which the test runner has not.
            var model = (Model)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Model));
            typeof(Model).GetField("_sets", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(model, new Teldevex.Heureka.BaseLayer.ComponentModel.ExtendedBindingList<Set> { periods });
            parameter.ParentModel = model;

            var error = Assert.Throws<ArgumentException>(() => parameter.ToParameterFile(new StringWriter(), ModelingLanguage.Zimpl));
            Assert.StartsWith("volume has a row whose index value is empty or not in its set.", error.Message);
        }

        private class TableParameter : DataSourceParameter
        {
            private readonly System.Data.DataTable _table;
            public TableParameter(System.Data.DataTable table) : base(null, "volume", null, "Volume per period", true, 0, false, 2) { _table = table; }
            public override System.Data.DataColumnCollection Columns => _table.Columns;
            public override string GetValue(object[] row) => formatValue(row[2]);
            public override IEnumerator<object[]> GetEnumerator() => _table.Rows.Cast<System.Data.DataRow>().Select(r => r.ItemArray).GetEnumerator();
        }

        // Generate treatment programs (the treatment program generator UI's command, as a user runs it: the price list question
        // answered Yes, the result dialog's name and horizon, OK) for one spruce stand of a
        // project made through File › New: the new strategic simulation holds the unit and its
        // programs over the horizon set in the dialog.
        [Fact]
        public void GenerateTreatmentProgramsMakesTheStandsProgramsInANewSimulation()
        {
            var project = NewProject("Programs");
            Guid unitGuid = oneSpruceStand(project);

            var questions = new List<string>();
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                {
                    questions.Add(box.Text);
                    Post(box, () => Find<Button>(box).First(b => b.Text.Replace("&", "") == "Yes" || b.Text == "OK").PerformClick());
                }
                var select = Open<Teldevex.Heureka.DomainLayer.Forest.UI.SelectResultTypesDialog>();
                if (select != null)
                {
                    Find<TextBox>(select).Single(t => t.Name == "_simulationNameTextBox").Text = "Programs";
                    select.MaxPeriods = 5;
                    Post(select, () => Find<Button>(select).Single(b => b.Name == "okButton").PerformClick());
                    return true;
                }
                return false;
            };
            new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.GenerateTreatmentProgramsCommand(null, null).Do();
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            // The one question: the default category has no price list; Yes sets the project's.
            Assert.Equal(new[] { "Invalid price list settings" }, questions);

            var configuration = Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration.GetResultConfiguration(project);
            var simulation = configuration.SimulationManager.StrategicSimulations.Single();
            Assert.Equal("Programs", simulation.Description);
            using (var db = configuration.TargetDb.CreateResultContext())
            {
                Assert.Equal(new[] { unitGuid }, db.TreatmentUnits.Where(t => t.SimulationGuid == simulation.Guid).Select(t => t.TreatmentUnitGuid).ToArray());
                // Each program of the unit holds the five periods of the horizon.
                var programs = db.Results.Where(r => r.SimulationGuid == simulation.Guid).ToList().GroupBy(r => r.AlternativeNo).ToList();
                Assert.NotEmpty(programs);
                Assert.All(programs, p => Assert.Equal(new[] { 0, 1, 2, 3, 4 }, p.Select(r => r.Period).OrderBy(n => n)));
            }
        }

        // Re-run a strategic simulation (the treatment program generator UI's command for programs based on an earlier run, with
        // simulations to choose from, as a user runs it: the price list question answered Yes, the
        // earlier simulation chosen, OK): the new simulation replays the treatments of each unit's
        // program 1 (a simulation source gives alternative 1), so it keeps its periods and volumes.
        // The earlier run saves the forest data and the data per species (whose volumes are mandatory):
        // the re-run's dialog ticks their variables again, and the re-run records the data per species.
        // A second re-run of the same simulation is saved too, each with its optimization.
        [Fact]
        public void RerunOfASimulationReplaysItsPrograms()
        {
            var project = NewProject("Rerun");
            oneSpruceStand(project);
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                    Post(box, () => Find<Button>(box).First(b => b.Text.Replace("&", "") == "Yes" || b.Text == "OK").PerformClick());
                var select = Open<Teldevex.Heureka.DomainLayer.Forest.UI.SelectResultTypesDialog>();
                if (select == null)
                    return false;
                Find<TextBox>(select).Single(t => t.Name == "_simulationNameTextBox").Text = "Programs";
                select.MaxPeriods = 3;
                select.ResultControl.CheckType(typeof(Teldevex.Heureka.DomainLayer.Forest.ForestData));
                select.ResultControl.CheckType(typeof(Teldevex.Heureka.DomainLayer.Forest.SpeciesData));
                Post(select, () => Find<Button>(select).Single(b => b.Name == "okButton").PerformClick());
                return true;
            };
            new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.GenerateTreatmentProgramsCommand(null, null).Do();
            var configuration = Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration.GetResultConfiguration(project);
            var source = configuration.SimulationManager.StrategicSimulations.Single();
            string[] offered = null;
            Func<bool> answer = () =>
            {
                var box = MessageBox();
                if (box != null)
                    Post(box, () => Find<Button>(box).First(b => b.Text.Replace("&", "") == "Yes" || b.Text == "OK").PerformClick());
                var select = Open<Teldevex.Heureka.DomainLayer.Forest.UI.SelectResultTypesDialog>();
                if (select == null)
                    return false;
                var simulations = Find<ComboBox>(select).Single(c => c.Name == "_optimizationComboBox");
                offered ??= simulations.Items.Cast<object>().Select(simulations.GetItemText).ToArray();
                simulations.SelectedIndex = simulations.Items.Cast<object>().Select(simulations.GetItemText).ToList().IndexOf(source.FormattedName);
                Post(select, () => Find<Button>(select).Single(b => b.Name == "okButton").PerformClick());
                return true;
            };
            // Twice on the same simulation: each re-run keeps its best programs in an optimization of its own.
            for (int run = 0; run < 2; run++)
            {
                Step = answer;
                new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.GenerateProgramsBasedOnOptimizationCommand(ResultType.Simulation, null, null).Do();
            }
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(new[] { source.FormattedName }, offered);

            var reruns = configuration.SimulationManager.StrategicSimulations.Where(s => s.Guid != source.Guid).ToList();
            Assert.Equal(2, reruns.Count);
            Assert.All(reruns, r => Assert.Single(r.GetOptimizations()));
            var rerun = reruns[0];
            Assert.Equal("Based on " + source.FormattedName, rerun.Description);
            // The data per species that the earlier run saved (but the unknown species, which no dialog offers).
            var perSpecies = source.SelectedProperties.Where(p => p.Contains(".SpeciesData.") && !p.EndsWith(".Unknown")).ToList();
            Assert.NotEmpty(perSpecies);
            Assert.Empty(perSpecies.Except(rerun.SelectedProperties));
            using (var db = configuration.TargetDb.CreateResultContext())
            {
                Func<Guid, object[]> programs = guid => db.Results.Where(r => r.SimulationGuid == guid).OrderBy(r => r.AlternativeNo).ThenBy(r => r.Period)
                    .Select(r => new { r.AlternativeNo, r.Period, r.ResultForestData.VolumeBefore }).ToList().Select(r => (object)$"{r.AlternativeNo}/{r.Period}: {r.VolumeBefore:0.0}").ToArray();
                Assert.NotEmpty(programs(source.Guid));
                Assert.Equal(programs(source.Guid).Where(p => ((string)p).StartsWith("1/")), programs(rerun.Guid));
            }
        }

        // Generate Monte Carlo treatment programs (the treatment program generator UI's command, as a user runs it: the price list
        // question answered Yes, the dialog's name, horizon and two random simulations, OK): each
        // run stores the stand's programs over the horizon in a simulation of its own.
        [Fact]
        public void GenerateMonteCarloProgramsStoresEachRunsPrograms()
        {
            var project = NewProject("MonteCarlo");
            Guid unitGuid = oneSpruceStand(project);
            List<string> ticked = null;
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                    Post(box, () => Find<Button>(box).First(b => b.Text.Replace("&", "") == "Yes" || b.Text == "OK").PerformClick());
                var select = Open<Teldevex.Heureka.DomainLayer.Forest.UI.SelectResultTypesDialog>();
                if (select != null)
                {
                    Find<TextBox>(select).Single(t => t.Name == "_simulationNameTextBox").Text = "Monte Carlo";
                    select.MaxPeriods = 3;
                    select.MonteCarloSimulations = 2;
                    // Forest Data ticked ticks its variables; spruce unticked under the mandatory volume per species.
                    select.ResultControl.CheckType(typeof(Teldevex.Heureka.DomainLayer.Forest.ForestData));
                    ticked = select.ResultControl.GetSelectedResultProperties().Select(p => p.Property.Name).ToList();
                    IEnumerable<Crownwood.DotNetMagic.Controls.Node> nodes(Crownwood.DotNetMagic.Controls.NodeCollection list) =>
                        list.Cast<Crownwood.DotNetMagic.Controls.Node>().SelectMany(n => new[] { n }.Concat(nodes(n.Nodes)));
                    nodes(select.ResultControl.TreeControl.Nodes).Single(n => n.Tag is System.Reflection.PropertyInfo p && p.DeclaringType == typeof(Teldevex.Heureka.DomainLayer.Forest.SpeciesData) && p.Name == "Volume")
                        .Nodes.Cast<Crownwood.DotNetMagic.Controls.Node>().Single(n => n.Tag is SpeciesGroupCode.Spruce).Checked = false;
                    Post(select, () => Find<Button>(select).Single(b => b.Name == "okButton").PerformClick());
                    return true;
                }
                return false;
            };
            new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.GenerateMonteCarloProgramsCommand(null, null).Do();
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Contains("DominantHeight", ticked);

            var configuration = Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration.GetResultConfiguration(project);
            using (var db = configuration.TargetDb.CreateResultContext())
            {
                var runs = db.Results.ToList().GroupBy(r => r.SimulationGuid).ToList();
                Assert.Equal(2, runs.Count);
                Assert.All(runs, run => Assert.Equal(new[] { unitGuid }, run.Select(r => r.TreatmentUnitGuid).Distinct()));
                Assert.All(runs, run => Assert.All(run.GroupBy(r => r.AlternativeNo), program =>
                    Assert.Equal(new[] { 0, 1, 2 }, program.Select(r => r.Period).OrderBy(n => n))));
            }
        }

        // Generate tactical treatment programs (the treatment program generator UI's command, as a user runs it: the settings
        // dialog's simulation name, two tactical periods and one more, the empty program included,
        // on the selected areas, OK) for the stand of a File › New project whose default category
        // takes the project's price list: the new tactical simulation holds the unit's program.
        [Fact]
        public void GenerateTacticalTreatmentProgramsMakesTheStandsProgramsInANewTacticalSimulation()
        {
            var project = NewProject("Tactical");
            Guid unitGuid = oneSpruceStand(project);
            // The price lists of the category's cost table, as the user sets them in its properties.
            var costs = Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(project).GetControlTable<Teldevex.Heureka.DomainLayer.ValueModel.CostControlTable>();
            var mill = project.GetItem<Teldevex.Heureka.DomainLayer.ValueModel.Pricelist>();
            costs.PricelistFinalFelling = costs.PricelistOrdinaryYoungStand = costs.PricelistOtherThinnings = mill;
            // The stand is left unmanaged (even-aged programs regenerate, which needs the absent
            // crop-tree model; continuous ones need two selection fellings this stand does not give).
            Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(project).GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TpgControlTable>().ManagementSystem =
                Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentManagement.Unmanaged;

            var questions = new List<string>();
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                {
                    questions.Add(box.Text);
                    Post(box, () => Find<Button>(box).First(b => b.Text.Replace("&", "") == "No" || b.Text == "OK").PerformClick());
                }
                var settings = Open<Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.TacticalPlanningSettings>();
                if (settings != null)
                {
                    Find<TextBox>(settings).Single(t => t.Name == "_simulationNameTextBox").Text = "Tactical";
                    Find<CheckBox>(settings).Single(c => c.Name == "includeEmptyProgramCheckBox").Checked = true;
                    Find<CheckBox>(settings).Single(c => c.Name == "periodMiddleCheckBox").Checked = false;
                    Find<NumericUpDown>(settings).Single(c => c.Name == "nbTacticalPeriodsNumericUpDown").Value = 2;
                    Find<NumericUpDown>(settings).Single(c => c.Name == "nbAdditionalResultsPeriodsUpDown").Value = 1;
                    Post(settings, () => Find<Button>(settings).Single(b => b.Name == "okButton").PerformClick());
                    return true;
                }
                return false;
            };
            var configuration = Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration.GetResultConfiguration(project);
            new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.GenerateTacticalTreatmentProgramCommand(configuration.SimulationManager, null, null).Do();
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Empty(questions);

            var simulation = configuration.SimulationManager.TacticalSimulations.Single();
            Assert.Equal("Tactical", simulation.Description);
            using (var db = configuration.TargetDb.CreateResultContext())
            {
                Assert.Equal(new[] { unitGuid }, db.TreatmentUnits.Where(t => t.SimulationGuid == simulation.Guid).Select(t => t.TreatmentUnitGuid).ToArray());
                var programs = db.Results.Where(r => r.SimulationGuid == simulation.Guid).ToList().GroupBy(r => r.AlternativeNo).ToList();
                // The one program, the empty one (the stand is unmanaged), over the two tactical
                // periods and the one additional period set in the dialog.
                Assert.Equal(new[] { 0, 1, 2 }, programs.Single().Select(r => r.Period).OrderBy(n => n));
            }
        }

        // The tactical settings dialog with its discount rate cleared: OK asks for the rate and
        // keeps the dialog open (the user then cancels), rather than closing for the command to
        // fail on the empty rate.
        [Fact]
        public void TacticalSettingsWithoutADiscountRateAskForIt()
        {
            var project = NewProject("NoRate");
            oneSpruceStand(project);
            Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(project).GetControlTable<Teldevex.Heureka.DomainLayer.ValueModel.CostControlTable>().PricelistFinalFelling =
                project.GetItem<Teldevex.Heureka.DomainLayer.ValueModel.Pricelist>();
            var messages = new List<string>();
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                {
                    messages.Add((string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
                    Post(box, () => Find<Button>(box).First(b => b.Text == "OK").PerformClick());
                    return false;
                }
                var settings = Open<Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.TacticalPlanningSettings>();
                if (settings == null)
                    return false;
                Find<TextBox>(settings).Single(t => t.Name == "_discountRate").Text = "";
                Post(settings, () => Find<Button>(settings).Single(b => b.Name == (messages.Count == 0 ? "okButton" : "cancelButton")).PerformClick());
                return messages.Count > 0;
            };
            var configuration = Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration.GetResultConfiguration(project);
            new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.GenerateTacticalTreatmentProgramCommand(configuration.SimulationManager, null, null).Do();
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(new[] { "Enter discount rate" }, messages);
            Assert.Empty(configuration.SimulationManager.TacticalSimulations);
        }

        // Generate predefined treatment programs (the treatment program generator UI's command, as a user runs it: the dialog's name,
        // OK) for a stand with two trial series revisions ten years apart, the second a final felling
        // of half of each tree: the stand's program follows the revisions, the two five-year periods
        // between them and the last revision's state.
        [Fact]
        public void GeneratePredefinedProgramsFollowTheStandsTrialSeriesRevisions()
        {
            var project = NewProject("Predefined");
            Guid unitGuid = oneSpruceStand(project);
            using (var db = project.GetItem<Teldevex.Heureka.DomainLayer.Forest.AnalysisArea>().ForestDb.CreateForestContext())
            {
                var plot = db.Cells.Single().ReferenceUnitGuid;
                db.TrialSerieRevisions.Add(new TrialSerieRevisionEntity { TrialSerieGuid = Guid.NewGuid(), TreatmentUnitGuid = unitGuid, RevisionNumber = 1, RevisionDate = new DateTime(2024, 6, 1) });
                var felling = new TrialSerieRevisionEntity { TrialSerieGuid = Guid.NewGuid(), TreatmentUnitGuid = unitGuid, RevisionNumber = 2, RevisionDate = new DateTime(2034, 6, 1) };
                felling.TrialSerieTreatments.Add(new TrialSerieTreatmentEntity { TrialSerieTreatmentGuid = Guid.NewGuid(), ReferenceUnitGuid = plot, Treatment = (int)TreatmentType.FinalFelling });
                for (int i = 0; i < 10; i++)
                    felling.TrialSerieTrees.Add(new TrialSerieTreeEntity { TrialSerieTreeGuid = Guid.NewGuid(), ReferenceUnitGuid = plot, TreeId = i, HarvestProportion = 0.5 });
                db.TrialSerieRevisions.Add(felling);
                db.SaveChanges();
            }
            Step = () =>
            {
                var select = Open<Teldevex.Heureka.DomainLayer.Forest.UI.SelectResultTypesDialog>();
                if (select == null)
                    return false;
                Find<TextBox>(select).Single(t => t.Name == "_simulationNameTextBox").Text = "Revisions";
                Post(select, () => Find<Button>(select).Single(b => b.Name == "okButton").PerformClick());
                return true;
            };
            new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.GeneratePredefinedTreatmentProgramsCommand(null, null, "PredefinedTPG").Do();
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));

            var configuration = Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration.GetResultConfiguration(project);
            var simulation = configuration.SimulationManager.Simulations.Single(s => s.Description == "Revisions");
            using (var db = configuration.TargetDb.CreateResultContext())
            {
                var program = db.Results.Where(r => r.SimulationGuid == simulation.Guid && r.TreatmentUnitGuid == unitGuid).OrderBy(r => r.Period).ToList();
                Assert.Equal(new[] { 0, 1, 2 }, program.Select(r => r.Period));
                Assert.Equal(new float?[] { 0, 5, 10 }, program.Select(r => r.PeriodYear));
            }
        }

        // RegWise's scenario settings (the regional framework's SimulationControlTable) join a File › New project's
        // default control category through the control-table scan; what the user sets there, the
        // table's own values and those of the settings it holds, is kept when the project is saved
        // and opened again.
        [Fact]
        public void ScenarioSettingsAreKeptWithTheProject()
        {
            var project = NewProject("Scenario");
            var table = Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(project).GetControlTable<Teldevex.Heureka.DomainLayer.RegionalFramework.SimulationControlTable>();
            Assert.NotNull(table);
            table.CuttingPriorityFunction = CuttingPriorityFunction.Holm2021;
            var harvestLevel = table.HarvestLevelAutomatic.Clone();
            harvestLevel.HarvestLevelFactor = 0.8;
            table.HarvestLevelAutomatic = harvestLevel;
            new Teldevex.Heureka.DomainLayer.ProjectHandling.SaveProjectCommand(project).Do();

            var loaded = Projects.LoadProject(project.FileName, true);
            var kept = Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(loaded).GetControlTable<Teldevex.Heureka.DomainLayer.RegionalFramework.SimulationControlTable>();
            Assert.Equal(CuttingPriorityFunction.Holm2021, kept.CuttingPriorityFunction);
            Assert.Equal(0.8, kept.HarvestLevelAutomatic.HarvestLevelFactor);
            Assert.Equal(table.ThinningPriority, kept.ThinningPriority);
        }

        // A copy of RegWise's scenario settings (the regional framework's SimulationControlTable) has intensive
        // fertilization site index limits of its own: raising one on the copy leaves the original's as
        // they were, and tells the original's listeners nothing.
        [Fact]
        public void RaisingASiteIndexLimitOnACopiedScenarioTableLeavesTheOriginalAsItWas()
        {
            var table = new Teldevex.Heureka.DomainLayer.RegionalFramework.SimulationControlTable();
            var changes = new List<string>();
            table.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            var copy = table.Clone();

            copy.SiteIndexIntensiveFertilization.North = 28;

            Assert.Equal(28, copy.SiteIndexIntensiveFertilization.North);
            Assert.Equal(26, table.SiteIndexIntensiveFertilization.North);
            Assert.Empty(changes);
        }

        // The treatment program generator's rules, as its managers run it on one stand of a
        // File › New project's default category: the even-aged system fells the stand in one period
        // a program (the next generation left unmanaged and unregenerated); the unmanaged system only
        // grows it.
        [Fact]
        public void EvenAgedProgramsFellTheWholeStandOnceEachInTheirOwnPeriodAndUnmanagedOnesOnlyGrowIt()
        {
            var category = Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(NewProject("Rules"));
            var programs = generatePrograms(category);
            Assert.True(programs.Count > 1, programs.Count.ToString());
            var fellings = programs.Select(p => p.Treatments.Single(t => t.Treatment != TreatmentType.TreatmentNotApplicable)).ToList();
            Assert.All(fellings, f => Assert.Equal(TreatmentType.FinalFelling, f.Treatment));
            Assert.Equal(programs.Count, fellings.Select(f => f.Period).Distinct().Count());
            for (int i = 0; i < programs.Count; i++)
            {
                var results = programs[i].Results;
                // Nothing is left standing after the felling; until it the stand stands as it grew.
                Assert.Equal(0, volume(results[fellings[i].Period], true), 6);
                Assert.True(volume(results[fellings[i].Period], false) > 0);
                for (int period = 0; period < fellings[i].Period; period++)
                    Assert.Equal(volume(results[period], false), volume(results[period], true), 6);
            }

            category.GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TpgControlTable>().ManagementSystem = TreatmentManagement.Unmanaged;
            var unmanaged = generatePrograms(category).Single();
            Assert.Empty(unmanaged.Treatments);
            // The four periods of the horizon (0-3).
            Assert.Equal(4, unmanaged.Results.Count);
            Assert.All(unmanaged.Results, r => Assert.True(volume(r, true) > 0 && volume(r, true) == volume(r, false)));
        }

        // A felled stand regenerates as its next generation's category says (even-aged, regenerated):
        // it is planted in the period of its felling, and the saplings grow into a stand that has
        // volume again within the ten-period horizon.
        [Fact]
        public void AFelledStandIsPlantedAndItsNextGenerationGrows()
        {
            var category = Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(NewProject("Regeneration"));
            var program = generatePrograms(category, 10, true).First(p => p.Treatments.Any(t => t.Treatment == TreatmentType.FinalFelling && t.Period <= 2));
            int felled = program.Treatments.First(t => t.Treatment == TreatmentType.FinalFelling).Period;
            Assert.Contains(program.Treatments, t => t.Treatment == TreatmentType.Planting && t.Period == felled);
            Assert.True(volume(program.Results[felled], true) < 0.01 * volume(program.Results[felled], false), volume(program.Results[felled], true).ToString());
            for (int period = felled + 2; period < 10; period++)
                Assert.True(volume(program.Results[period], false) > volume(program.Results[period - 1], false), $"period {period}: {volume(program.Results[period], false)}");
            Assert.True(volume(program.Results[9], false) > 10, volume(program.Results[9], false).ToString());
        }

        // The final felling kinds the regeneration settings give a stand: a seed-tree felling leaves
        // the seed trees' share of basal area standing, a shelterwood felling the shelter's (here twice
        // as much), each as its own retention sets it.
        [Fact]
        public void SeedTreeAndShelterwoodFellingsLeaveTheTreesOfTheirOwnRetention()
        {
            var category = Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(NewProject("Retention"));
            var planVis = category.GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.PlanVisTreatmentControlTable>();
            planVis.FinalFellingShelterWood.BasalAreaToHgvRatio = 2 * planVis.FinalFellingSeedTrees.BasalAreaToHgvRatio;
            Func<TypeOfFinalFelling, double> left = kind =>
            {
                category.GetControlTable<TreatmentModelControlTable>().RegenerationSettingsManager.RegenerationInfos =
                    new List<Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration.RegenerationInfo> { new Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration.RegenerationInfo { FinalFelling = kind } };
                var program = generatePrograms(category).First();
                var felling = program.Treatments.Single(t => t.Treatment != TreatmentType.TreatmentNotApplicable);
                Assert.Equal(TreatmentType.FinalFellingSeedTrees, felling.Treatment);
                var result = program.Results[felling.Period];
                Assert.True(volume(result, true) > 0 && volume(result, true) < volume(result, false), $"{kind}: {volume(result, false)} -> {volume(result, true)}");
                return volume(result, true) / volume(result, false);
            };
            double seedTrees = left(TypeOfFinalFelling.SeedTree), shelter = left(TypeOfFinalFelling.Shelterwood);
            Assert.True(shelter > 1.5 * seedTrees, $"{seedTrees} {shelter}");
        }

        private static double volume(Teldevex.Heureka.DomainLayer.Forest.Result result, bool after) =>
            (after ? result.After<Teldevex.Heureka.DomainLayer.Forest.ForestData>() : result.Before<Teldevex.Heureka.DomainLayer.Forest.ForestData>()).Single().Volume;

        // The programs of a spruce stand (318 stems/ha of 20-29 cm, 18-22.5 m) over four periods (or
        // the given horizon) under the category, its next generation unmanaged and not regenerated
        // (or as the category itself).
        private List<Teldevex.Heureka.DomainLayer.ResultHandling.TreatmentProgram> generatePrograms(Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory category, int periods = 4, bool regenerated = false)
        {
            category.GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges = new Teldevex.Heureka.DomainLayer.Forest.SpeciesIntCollection(70);
            var next = (Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory)category.Clone();
            if (!regenerated)
            {
                next.GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TpgControlTable>().ManagementSystem = TreatmentManagement.Unmanaged;
                next.GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TpgControlTable>().RegenerateUnmanagedPlots = false;
            }
            var unit = new Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit(5, 1.0, "Spruce stand");
            var plot = new Teldevex.Heureka.DomainLayer.Forest.PredictionUnit(5, unit);
            unit.PredictionUnits.Add(plot);
            for (int i = 0; i < 10; i++)
                plot.Trees.Add(Teldevex.Heureka.DomainLayer.Forest.Tree.CreateTree(plot, SpeciesGroupCode.Spruce, 20 + i, 1, TreeType.Tree, TreeCategoryType.Tree, height: 180 + 5 * i, databaseOrigin: true));
            new Teldevex.Heureka.DomainLayer.TreatmentUnitEngine(category).Initialize(unit);
            var generator = new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TreatmentProgramGenerator(false, false, periods, 10, new[] { typeof(Teldevex.Heureka.DomainLayer.Forest.ForestData) }, null, category);
            return generator.GenerateTreatmentPrograms(unit,
                new List<Teldevex.Heureka.BaseLayer.ConfigurationHandling.IControlCategoryPerGeneration> { new Teldevex.Heureka.DomainLayer.ForestDomainHandling.ControlCategorySet { Generation1Category = category, Generation2Categories = new List<Teldevex.Heureka.BaseLayer.ConfigurationHandling.IControlCategory> { next } } },
                Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(Projects.ActiveProject, Teldevex.Heureka.BaseLayer.ConfigurationHandling.ControlCategoryType.DomainSettingsCategory)).ToList();
        }

        // One spruce stand of 2 ha in one area of the project's analysis area, all selected, and a
        // project price list ("Mill") saved as the project's price lists page saves it.
        private static Guid oneSpruceStand(Teldevex.Heureka.DomainLayer.ProjectHandling.Project project)
        {
            // The legal minimum final felling ages are not among the program's files: the user's own, as
            // set in the treatment model control table.
            Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(project).GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentModelControlTable>().MinFinalFellingAges =
                new Teldevex.Heureka.DomainLayer.Forest.SpeciesIntCollection(70);
            var analysis = project.GetItem<Teldevex.Heureka.DomainLayer.Forest.AnalysisArea>();
            Guid unitGuid = Guid.NewGuid();
            using (var db = analysis.ForestDb.CreateForestContext())
            {
                var plot = new ReferenceUnitEntity
                {
                    ReferenceUnitGuid = Guid.NewGuid(), PlotArea = 100f, PlotTypeCode = 1, Latitude = 63, Altitude = 300, SiteIndex = 26, MeanAgeTotal = 60,
                    Date = DateOnly.FromDateTime(new DateTime(2024, 6, 1)), CreatedDate = DateTime.Now,
                };
                for (int i = 0; i < 10; i++)
                    plot.Trees.Add(new TreeEntity { TreeGuid = Guid.NewGuid(), SpeciesCode = 20, Diameter = 20 + i, Height = 180 + 5 * i, Age = 60, OriginalId = i });
                db.ReferenceUnits.Add(plot);
                var unit = new TreatmentUnitEntity
                {
                    TreatmentUnitGuid = unitGuid, Area = 2f, Date = plot.Date, CreatedDate = DateTime.Now, Description = "1",
                    Cells = { new CellEntity { CellGuid = Guid.NewGuid(), ReferenceUnitGuid = plot.ReferenceUnitGuid, DirectCountyCode = 5 } },
                };
                db.Areas.Add(new AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Block", TreatmentUnits = { unit } });
                db.SaveChanges();
            }
            var areas = analysis.GetRootAreas().ToList();
            analysis.AddAreas(areas);
            areas.ForEach(a => a.SelectAllTreatmentUnits());
            // The project's price list, as the project's price lists page adds and saves it.
            var page = new Teldevex.Heureka.DomainLayer.ValueModel.UI.ProjectPricelistsEditorControl(project);
            page.AddPricelist().Name = "Mill";
            Assert.True(page.Save(out string message), message);

            return unitGuid;
        }
    }
}
