using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.ApplicationLayer.PlanStart;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;
using Xunit;

namespace PlanStart.Tests
{
    // PlanStart as its Main starts it (Program.Start) and the new project job of its File menu,
    // clicked on the main window and answered in the dialogs it opens.
    public class StartWindowTests : ProgramHarness
    {
        [Fact]
        public void TheStandViewersSettingsAreAControlTableTheManagerMakes()
        {
            // A new project's default category makes each [ControlTable] of the program, the stand viewer's among them.
            Assert.IsType<Teldevex.Heureka.DomainLayer.StandVis.VisualSettings>(ControlTableManager.CreateControlTable(typeof(Teldevex.Heureka.DomainLayer.StandVis.VisualSettings)));
        }

        // The whole File menu round.
        [Fact]
        public void FileMenuMakesAProjectThroughTheWizardSavesClosesAndOpensIt()
        {
            Assert.Equal(new[] { "File", "View", "Inventory", "External data", "Tools", "Window", "Help" },
                Find<MenuStrip>(Form).First(m => m.Visible).Items.OfType<ToolStripMenuItem>().Where(i => i.Visible).Select(i => i.Text));
            var file = Menu("File");
            IProjectService projects = Projects;

            // New: a blank project; the wizard's own check refuses an empty name and keeps its
            // page, then the project is made on a new SQLite forest database.
            var project = NewProject("North", emptyNameFirst: true);
            Assert.Equal(new[] { 1 }, Refused);
            Assert.Equal("North", project.Name);
            string forestDb = Path.Combine(Folder, "North", "Databases", "ForestDb.db");
            Assert.Equal(DbProvider.SQLite, project.GetItem<AnalysisArea>().ForestDb.Provider);
            Assert.True(File.Exists(forestDb));

            // Save writes the project file; Close leaves no project open.
            Click(file, "saveToolStripMenuItem");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.True(File.Exists(project.FileName));
            Assert.Equal(".HeuLTP", Path.GetExtension(project.FileName));
            Assert.False(project.IsChanged());
            Click(file, "closeToolStripMenuItem");
            Assert.Null(projects.ActiveProject);

            // Open reads it back from the file the user picks (typed again until the dialog takes it).
            bool busy = false;
            Step = () =>
            {
                // Mono's file dialog: the editable combo box takes the file name, Open opens it.
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && Find<Button>(f).Any(b => b.Text.Replace("&", "") == "Open"));
                if (dialog == null || busy)
                    return false;
                busy = true;
                Find<ComboBox>(dialog).Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = project.FileName;
                Post(dialog, () =>
                {
                    Find<Button>(dialog).Single(b => b.Text.Replace("&", "") == "Open").PerformClick();
                    busy = false;
                });
                return false;
            };
            Click(file, "openToolStripMenuItem");
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            var opened = (Project)projects.ActiveProject;
            Assert.NotSame(project, opened);
            Assert.Equal(project.FileName, opened.FileName);
            Assert.Equal(project.ProjectGuid, opened.ProjectGuid);
            Assert.Equal(forestDb, new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder(opened.GetItem<AnalysisArea>().ForestDb.ConnectionString).DataSource);
        }
    }
}
