using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.StratificationPackage.UI;
using Xunit;

namespace PlanStart.Tests
{
    // The DotNetMagic replacement (stubs/DotNetMagic) under the base layer's tab commands.
    public class DotNetMagicTests
    {
        [Fact]
        public void SelectedPageIsTheActivePageThatTheTabCommandsWorkFrom()
        {
            var groups = new TabbedGroups { AtLeastOneLeaf = true };
            var changes = new List<string>();
            groups.PageChanged += (tg, tp) => changes.Add(tp?.Title);
            foreach (string title in new[] { "A", "B", "C" })
                new OpenTabPageCommand(groups, title, () => new Label()).Do();
            Assert.Equal("C", groups.ActiveTabPage.Title);

            DockingHelper.FindTabPage(groups, "B").Selected = true;
            new CloseTabPagesRightCommand(groups).Do();
            TabGroupLeaf leaf = DockingHelper.FindFirstTabGroupLeaf(groups);
            Assert.Equal(new[] { "A", "B" }, leaf.TabPages.Select(p => p.Title));
            Assert.Equal("B", groups.ActiveTabPage.Title);

            // Opening a title that is open replaces that page in its place and selects it.
            new OpenTabPageCommand(groups, "A", () => new Label()).Do();
            Assert.Equal(new[] { "A", "B" }, leaf.TabPages.Select(p => p.Title));
            Assert.Equal("A", groups.ActiveTabPage.Title);
            Assert.Equal(new[] { "A", "B", "C", "B", "A" }, changes);
        }

        [Fact]
        public void ASecondPageOfTheSameTitleOpensSelected()
        {
            // A new tab asked for under a title that is open is added beside it and shown.
            var groups = new TabbedGroups { AtLeastOneLeaf = true };
            new OpenTabPageCommand(groups, "A", () => new Label()).Do();
            var second = new Label();
            new OpenTabPageCommand(groups, "A", () => second, true).Do();
            TabGroupLeaf leaf = DockingHelper.FindFirstTabGroupLeaf(groups);
            Assert.Equal(new[] { "A", "A" }, leaf.TabPages.Select(p => p.Title));
            Assert.Same(second, groups.ActiveTabPage.Control);
        }
    }

    // The tabs under the started program: a page closed while the window's focus is in it (Inventory ›
    // Sample design, its New wizard cancelled) keeps the tabs in order, so File › Delete reopens the
    // start page without an error.
    public class DotNetMagicWindowTests : ProgramHarness
    {
        [Fact]
        public void APageClosedWithTheFocusInItLeavesTheStartPageToReopen()
        {
            NewProject("Tabs");
            Click(Menu("Inventory"), "_sampleDesignToolStripMenuItem");
            Form.Activate();
            Application.DoEvents();
            var button = Find<Button>(Find<SampleDesignStartPageControl>(Form).Single()).Single(b => b.Name == "_newStratificationButton");
            button.Focus();
            Step = () =>
            {
                var wizard = Open<SampleDesignWizard>();
                if (wizard != null)
                    Post(wizard, () => Find<Button>(wizard).First(b => b.Text == "Cancel").PerformClick());
                return wizard != null;
            };
            button.PerformClick();
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                    Post(box, () => Find<Button>(box).First(b => b.Text.Replace("&", "") == "OK" || b.Text.Replace("&", "") == "No").PerformClick());
                return false;
            };
            Click(Menu("File"), "deleteToolStripMenuItem");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal("Start page", DockingHelper.FindFirstTabGroupLeaf(Find<TabbedGroups>(Form).Single()).TabPages.Single(p => p.Selected).Title);
        }

        // Generate tactical treatment programs' result types, whose tree is built again when the dialog opens and
        // then hides Habitat Data (no user results are named) below the rows in sight: a click at each type's row,
        // as the view finds the row's node, is on that type, not on the one under it.
        [Fact]
        public void AClickAtAResultTypesRowHitsThatType()
        {
            var project = NewProject("Rows");
            // A price list, the default control category's for final felling.
            var pricelists = new Teldevex.Heureka.DomainLayer.ValueModel.UI.ProjectPricelistsEditorControl(project);
            var mill = pricelists.AddPricelist();
            mill.Name = "Mill";
            Assert.True(pricelists.Save(out string invalid), invalid);
            Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(project).GetControlTable<Teldevex.Heureka.DomainLayer.ValueModel.CostControlTable>().PricelistFinalFelling = mill;
            List<string> drawn = null, hit = null;
            Step = () =>
            {
                var settings = Open<Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.TacticalPlanningSettings>();
                if (settings == null)
                    return false;
                var view = Find<TreeView>(settings.ResultControl.TreeControl).Single();
                drawn = view.Nodes.Cast<TreeNode>().Select(n => n.Text).ToList();
                hit = view.Nodes.Cast<TreeNode>().Select(n => view.GetNodeAt(n.Bounds.X, n.Bounds.Y + 1)?.Text).ToList();
                Post(settings, () => settings.Close());
                return true;
            };
            var simulations = Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration.GetResultConfiguration(project).SimulationManager;
            new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.GenerateTacticalTreatmentProgramCommand(simulations, null, null).Do();
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.DoesNotContain("Habitat Data", drawn);
            Assert.Equal(drawn, hit);
        }
    }
}
