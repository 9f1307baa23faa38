using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;
using Xunit;

namespace PlanStart.Tests
{
    // 019's solvers as PlanStart reaches them: Tools › Settings › Optimization lists the solver
    // plug-ins that have a licence, and the solver chosen there solves the LP file of a model.
    public class OptimizationTests : ProgramHarness
    {
        [Fact]
        public void SettingsOptimizationListsTheLicensedSolvers()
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
                }
                Post(dialog, () => dialog.Close());
                return true;
            };
            Click(Menu("Tools"), "settingsToolStripMenuItem1");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            // lp_solve (served here) and the default CoinOR; the commercial solvers have no licence.
            Assert.Contains("LpSolve", solvers);
            Assert.Contains("CoinOR CBC/CLP", solvers);
            Assert.DoesNotContain(solvers, s => s.StartsWith("Gurobi") || s.StartsWith("Mosek") || s == "CPLEX" || s.StartsWith("FICO"));
            Assert.True(SolverManager.IsAvailable("LpSolve"));
            Assert.False(SolverManager.IsAvailable("Gurobi 12.0"));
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
    }
}
