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
    // PlanStart as its Main starts it (014 Program.Start) and the new project job of its File menu,
    // clicked on the main window and answered in the dialogs it opens.
    public class StartWindowTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PlanStartWindowTests", Guid.NewGuid().ToString());
        private readonly MainForm _form;
        private readonly System.Windows.Forms.Timer _driver = new System.Windows.Forms.Timer { Interval = 100 };
        private Func<bool> _step;
        // What the program's error dialogs showed; each is closed.
        private readonly List<string> _errors = new List<string>();

        private static readonly System.Reflection.FieldInfo[] ControlTableFields = new[] { "_controlTables", "_controlTableInstances" }
            .Select(f => typeof(ControlTableManager).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)).ToArray();
        private readonly IServiceProvider _savedProvider = ServiceLocator.IsConfigured ? ServiceLocator.Provider : null;
        private readonly object[] _savedTables = ControlTableFields.Select(f => f.GetValue(null)).ToArray();

        public StartWindowTests()
        {
            Directory.CreateDirectory(_folder);
            foreach (var field in ControlTableFields)
                field.SetValue(null, null);
            _form = Program.Start();
            // Each tick looks for the dialog the current step answers and posts the answer, so a
            // dialog opened by the answer runs its own modal loop while the ticks go on.
            _driver.Tick += (s, e) =>
            {
                var error = Open<Teldevex.Heureka.BaseLayer.HeurekaForms.ErrorDialog>();
                if (error != null)
                {
                    _errors.Add(string.Join(" | ", Find<Control>(error).Select(c => c.Text).Where(t => !string.IsNullOrEmpty(t))));
                    Post(error, () => error.Close());
                }
                else if (_step != null && _step())
                    _step = null;
            };
        }

        public void Dispose()
        {
            // Leaving the program asks about unsaved changes of a project left open: no.
            _step = () =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                if (box != null)
                    Post(box, () => Find<Button>(box).Single(b => b.Text.Replace("&", "") == "No").PerformClick());
                return false;
            };
            _driver.Start();
            _form.Close();
            _driver.Dispose();
            _form.Dispose();
            Program.Stop();
            // The start put the program's own services and control tables into static state; the
            // other tests find them as they were before it.
            ServiceLocator.ConfigureRootProvider(_savedProvider, desktopMode: true);
            for (int i = 0; i < ControlTableFields.Length; i++)
                ControlTableFields[i].SetValue(null, _savedTables[i]);
            Directory.Delete(_folder, true);
        }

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
            // A new forest database copies its default data from ForestDB beside the program; under the
            // test runner that is the runner's folder, so the program's copy is put there for this test.
            string forestData = Path.Combine(Application.StartupPath, "ForestDB", "ForestDbDefaultData.db");
            bool copied = !File.Exists(forestData);
            if (copied)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(forestData));
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ForestDB", "ForestDbDefaultData.db"), forestData);
            }
            try
            {
                fileMenuRound();
            }
            finally
            {
                if (copied)
                    File.Delete(forestData);
            }
        }

        private void fileMenuRound()
        {
            _form.Show();
            Application.DoEvents();
            MenuStrip menu = Find<MenuStrip>(_form).First(m => m.Visible);
            Assert.Equal(new[] { "File", "View", "Inventory", "External data", "Tools", "Window", "Help" },
                menu.Items.OfType<ToolStripMenuItem>().Where(i => i.Visible).Select(i => i.Text));
            var file = menu.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "File");
            IProjectService projects = Service<IProjectService>.Get();
            _driver.Start();

            // New: a blank project; the wizard's own check refuses an empty name and keeps its
            // page, then the project is made on a new SQLite forest database.
            var refusedOn = new List<int>();
            bool busy = false;
            _step = () =>
            {
                var wizard = Open<NewProjectWizard>();
                if (wizard == null)
                    return false;
                var pages = Find<Crownwood.DotNetMagic.Controls.WizardControl>(wizard).Single();
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                var tiny = Open<Teldevex.Heureka.BaseLayer.HeurekaForms.CreateForestDBTinyDialog>();
                if (box != null)
                {
                    refusedOn.Add(pages.SelectedIndex);
                    Post(box, () => box.Close());
                }
                else if (tiny != null)
                    Post(tiny, () => Find<Button>(tiny).Single(b => b.DialogResult == DialogResult.Yes).PerformClick());
                else if (!busy)
                {
                    if (pages.SelectedIndex == 0)
                        Find<RadioButton>(wizard).Single(r => r.Text == "Blank project").Checked = true;
                    if (pages.SelectedIndex == 1)
                    {
                        Find<ComboBox>(wizard).Single(c => c.Name == "locationComboBox").Text = _folder;
                        Find<TextBox>(wizard).Single(t => t.Name == "nameTextBox").Text = refusedOn.Count == 0 ? "" : "North";
                    }
                    string button = _errors.Count > 0 ? "Cancel" : pages.SelectedIndex == pages.WizardPages.Count - 1 ? "Finish" : "Next >";
                    busy = true;
                    Post(wizard, () =>
                    {
                        Find<Button>(pages).Single(b => b.Text == button).PerformClick();
                        busy = false;
                    });
                }
                return false;
            };
            Click(file, "newToolStripMenuItem");
            Assert.True(_errors.Count == 0, string.Join("\n----\n", _errors));
            Assert.Equal(new[] { 1 }, refusedOn);
            var project = (Project)projects.ActiveProject;
            Assert.Equal("North", project.Name);
            string forestDb = Path.Combine(_folder, "North", "Databases", "ForestDb.db");
            Assert.Equal(DbProvider.SQLite, project.GetItem<AnalysisArea>().ForestDb.Provider);
            Assert.True(File.Exists(forestDb));

            // Save writes the project file; Close leaves no project open.
            Click(file, "saveToolStripMenuItem");
            Assert.True(_errors.Count == 0, string.Join("\n----\n", _errors));
            Assert.True(File.Exists(project.FileName));
            Assert.Equal(".HeuLTP", Path.GetExtension(project.FileName));
            Assert.False(project.IsChanged());
            Click(file, "closeToolStripMenuItem");
            Assert.Null(projects.ActiveProject);

            // Open reads it back from the file the user picks.
            _step = () =>
            {
                // Mono's file dialog: the editable combo box takes the file name, Open opens it.
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && Find<Button>(f).Any(b => b.Text.Replace("&", "") == "Open"));
                if (dialog == null)
                    return false;
                Find<ComboBox>(dialog).Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = project.FileName;
                Post(dialog, () => Find<Button>(dialog).Single(b => b.Text.Replace("&", "") == "Open").PerformClick());
                return true;
            };
            Click(file, "openToolStripMenuItem");
            Assert.True(_errors.Count == 0, string.Join("\n----\n", _errors));
            var opened = (Project)projects.ActiveProject;
            Assert.NotSame(project, opened);
            Assert.Equal(project.FileName, opened.FileName);
            Assert.Equal(project.ProjectGuid, opened.ProjectGuid);
            Assert.Equal(forestDb, new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder(opened.GetItem<AnalysisArea>().ForestDb.ConnectionString).DataSource);
        }

        private static void Click(ToolStripMenuItem menu, string item) => ((ToolStripMenuItem)menu.DropDownItems[item]).PerformClick();

        private static void Post(Control control, Action action) => control.BeginInvoke(action);

        private static T Open<T>() where T : Form => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);

        private static IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T t)
                    yield return t;
                foreach (T inner in Find<T>(c))
                    yield return inner;
            }
        }
    }
}
