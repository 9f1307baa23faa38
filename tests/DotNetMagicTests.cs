using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.UICommands;
using Xunit;

namespace PlanStart.Tests
{
    // The DotNetMagic replacement (stubs/DotNetMagic) under the program's tab commands of 011.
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
    }
}
