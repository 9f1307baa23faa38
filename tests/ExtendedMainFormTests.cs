using System.Windows.Forms;
using Teldevex.Heureka.ApplicationLayer.Common;
using Xunit;

namespace PlanStart.Tests
{
    // 003's ExtendedMainForm, the main window that hosts the data management jobs, made after
    // PlanStart's start in place of PlanStart's window, as ExtendedStart's Main makes it.
    public class ExtendedMainFormTests : ProgramHarness
    {
        public ExtendedMainFormTests() : base(() => new ExtendedMainForm())
        {
        }

        // Each item of the Data management menu, on a project made through File › New, opens the
        // window or the page of its job (closed again here).
        [Fact]
        public void EachDataManagementItemOpensItsJob()
        {
            var menu = Find<MenuStrip>(Form).First(m => m.Visible).Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "dataManagementToolStripMenuItem");
            NewProject("North");
            var opened = new List<string>();
            foreach (var item in leaves(menu))
            {
                var before = Application.OpenForms.Cast<Form>().ToList();
                var pages = Find<UserControl>(Form).ToList();
                string seen = null;
                Func<bool> close = () =>
                {
                    var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !before.Contains(f));
                    if (form != null)
                    {
                        seen = seen ?? form.GetType().Name;
                        Post(form, () => form.Close());
                    }
                    return false;
                };
                Step = close;
                item.PerformClick();
                Application.DoEvents();
                close();
                Application.DoEvents();
                Step = null;
                opened.Add(seen ?? Find<UserControl>(Form).Except(pages).FirstOrDefault()?.GetType().Name);
            }
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(new[]
            {
                "SelectDatabasesDialog", "ImportStandRegisterDialog", "TreatmentProposalDialog", "ImportFromFMPPDialog", "ImportKNNDialog",
                "ImportKNNDialog2", "ImportDialog", "ImportFromShapeDialog", "TreeListImporterDialog", "RetentionPatchLinkageImporterDialog",
                "HarvesterSimulatorImportWizard", "LinkToTreatmentUnitDialog", "SimulateTreeDialog", "RemoveStandRegisterDialog",
                "TreatmentProposalDialog", "TreatmentProposalEditorDialog", "TreeRegistrationControl", "ImputationControl", "RecalculateCorrectionFactorDialog",
                "CloneAreaWithNCUnitsDialog", "SampleDesignStartPageControl", "InventoryStartPageControl", "SelectDbDialog", "MessageBoxForm",
                "RemoveForestDialog", "RemoveStandRegisterDialog", "RemoveDatabaseDialog", "RemoveClimateScenarioDialog",
                "HabitatModelDataRemover", "ProjectPricelistsEditorDialog"
            }, opened);
        }

        private static IEnumerable<ToolStripMenuItem> leaves(ToolStripMenuItem menu) =>
            menu.DropDownItems.OfType<ToolStripMenuItem>().SelectMany(i => i.HasDropDownItems ? leaves(i) : new[] { i });
    }
}
