using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.ApplicationLayer.PlanStart;
using Teldevex.Heureka.BaseLayer.Projects;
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

        public StartWindowTests()
        {
            Directory.CreateDirectory(_folder);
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
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheStandViewersSettingsAreAControlTableTheManagerMakes()
        {
            // A new project's default category makes each [ControlTable] of the program, the stand viewer's among them.
            Assert.IsType<Teldevex.Heureka.DomainLayer.StandVis.VisualSettings>(ControlTableManager.CreateControlTable(typeof(Teldevex.Heureka.DomainLayer.StandVis.VisualSettings)));
        }

        [Fact]
        public void TheStartGivesTheMainWindowWhoseNewProjectWizardRefusesAnEmptyName()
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
            // page; then the wizard is cancelled and no project is open.
            var refusedOn = new List<int>();
            bool busy = false;
            _step = () =>
            {
                var wizard = Open<NewProjectWizard>();
                if (wizard == null)
                    return false;
                var pages = Find<Crownwood.DotNetMagic.Controls.WizardControl>(wizard).Single();
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                if (box != null)
                {
                    refusedOn.Add(pages.SelectedIndex);
                    Post(box, () => box.Close());
                }
                else if (!busy)
                {
                    if (pages.SelectedIndex == 0)
                        Find<RadioButton>(wizard).Single(r => r.Text == "Blank project").Checked = true;
                    if (pages.SelectedIndex == 1)
                    {
                        Find<ComboBox>(wizard).Single(c => c.Name == "locationComboBox").Text = _folder;
                        Find<TextBox>(wizard).Single(t => t.Name == "nameTextBox").Text = "";
                    }
                    string button = _errors.Count > 0 || refusedOn.Count > 0 ? "Cancel" : "Next >";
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
            Assert.Empty(_errors);
            Assert.Equal(new[] { 1 }, refusedOn);
            Assert.Null(projects.ActiveProject);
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
