using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.AppSettings.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.StandVis;
using Xunit;

namespace PlanStart.Tests
{
    // The stand viewer's (021) settings as PlanStart takes them in: its production model control
    // table through the control-table scan, its visual settings through the settings scan.
    public class StandVisTests : ProgramHarness
    {
        [Fact]
        public void ANewProjectsProductionTableAndTheSettingsDialogHoldTheStandViewersSettings()
        {
            var project = NewProject("Stand");
            var table = Assert.IsType<StandVisControlTable>(ControlCategory.GetDefault(project).GetControlTable(typeof(StandVisControlTable)));
            Assert.Same(table, ControlCategory.GetDefault(project).GetControlTable(typeof(Teldevex.Heureka.DomainLayer.ProductionModel.ProductionModelControlTable)));

            // Tools › Settings lists the visual settings and shows their page.
            bool shown = false;
            Step = () =>
            {
                var dialog = Open<AppSettingsDialog>();
                if (dialog == null)
                    return false;
                var list = Find<ListBox>(dialog).Single();
                Post(dialog, () =>
                {
                    list.SelectedItem = list.Items.OfType<AppSettingsVisual>().Single();
                    shown = list.SelectedItem.ToString() == "Visualization" && Find<Control>(dialog).Any(c => c.Text.Contains("Ground"));
                    dialog.Close();
                });
                return true;
            };
            Click(Menu("Tools"), "settingsToolStripMenuItem1");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.True(shown);
        }
    }
}
