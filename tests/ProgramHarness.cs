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
    // PlanStart as its Main starts it (Program.Start), for tests that run a job from the main
    // window (or from another main window of the program, such as the common application layer's ExtendedMainForm, made after
    // that start in place of PlanStart's): its menus, a project made through File › New, and a driver that answers the dialogs
    // a click opens. The program's static services and control tables are put back afterwards.
    public abstract class ProgramHarness : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "PlanStartWindowTests", Guid.NewGuid().ToString());
        protected readonly Teldevex.Heureka.DomainLayer.Applications.MainFormBase Form;
        // What the program's error dialogs showed; each is closed.
        protected readonly List<string> Errors = new List<string>();
        // The step the driver runs on each tick while a click's dialogs are open; true ends it.
        protected Func<bool> Step;
        private readonly System.Windows.Forms.Timer _driver = new System.Windows.Forms.Timer { Interval = 100 };
        // Every form seen open, disposed at the end: Mono's Form finalizer lays out the form's owner (a
        // dialog's owner is the form active when it was shown), whose fonts may be finalized before it, and
        // the runner's handler of that exception ends the whole run.
        private readonly List<Form> _seen = new List<Form>();

        private static readonly System.Reflection.FieldInfo[] ControlTableFields = new[] { "_controlTables", "_controlTableInstances" }
            .Select(f => typeof(ControlTableManager).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)).ToArray();
        private readonly IServiceProvider _savedProvider = ServiceLocator.IsConfigured ? ServiceLocator.Provider : null;
        private readonly object[] _savedTables = ControlTableFields.Select(f => f.GetValue(null)).ToArray();
        // A new forest database copies its default data from ForestDB beside the program; under the
        // test runner that is the runner's folder, so the program's copy is put there and left there
        // (test runs of other builds on this machine share the runner: each puts its own copy there).
        private static readonly string ForestData = Path.Combine(Application.StartupPath, "ForestDB", "ForestDbDefaultData.db");

        protected ProgramHarness(Func<Teldevex.Heureka.DomainLayer.Applications.MainFormBase> window = null)
        {
            Directory.CreateDirectory(Folder);
            var data = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ForestDB", "ForestDbDefaultData.db"));
            if (!File.Exists(ForestData) || !File.ReadAllBytes(ForestData).SequenceEqual(data))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ForestData));
                File.WriteAllBytes(ForestData, data);
            }
            // Mono's file dialogs rewrite ~/.recently-used without truncating it; once it is corrupt, Open
            // throws in every file dialog, which then stays open.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".recently-used"));
            foreach (var field in ControlTableFields)
                field.SetValue(null, null);
            detachOutput();
            // Mono's WindowsFormsSynchronizationContext posts through one control, made on the thread that
            // first needed it; xunit may run this test on another, whose loop then never sees a
            // BackgroundWorker finish. It is made again on this thread.
            var invoke = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            if (invoke?.GetValue(null) is Control control && control.InvokeRequired)
            {
                var own = new Control();
                own.CreateControl();
                invoke.SetValue(null, own);
            }
            Program.StartServices();
            Form = window?.Invoke() ?? new MainForm();
            // Each tick looks for the dialog the current step answers and posts the answer, so a
            // dialog opened by the answer runs its own modal loop while the ticks go on.
            _driver.Tick += (s, e) =>
            {
                _seen.AddRange(Application.OpenForms.Cast<Form>().Except(_seen));
                var error = Open<Teldevex.Heureka.BaseLayer.HeurekaForms.ErrorDialog>();
                if (error != null)
                {
                    Errors.Add(string.Join(" | ", Find<Control>(error).Select(c => c.Text).Where(t => !string.IsNullOrEmpty(t))));
                    Post(error, () => error.Close());
                }
                else if (Step != null && Step())
                    Step = null;
            };
            Form.Show();
            Application.DoEvents();
            _driver.Start();
        }

        public virtual void Dispose()
        {
            // Leaving the program asks about unsaved changes of a project left open: no.
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                    Post(box, () => Find<Button>(box).Single(b => b.Text.Replace("&", "") == "No").PerformClick());
                return false;
            };
            Form.Close();
            detachOutput();
            _driver.Dispose();
            foreach (var form in Enumerable.Reverse(_seen).Where(f => f != Form))
                form.Dispose();
            Form.Dispose();
            Program.Stop();
            ServiceLocator.ConfigureRootProvider(_savedProvider, desktopMode: true);
            for (int i = 0; i < ControlTableFields.Length; i++)
                ControlTableFields[i].SetValue(null, _savedTables[i]);
            Directory.Delete(Folder, true);
            // The closed windows' fonts are finalized now, not while the next test's window makes its own:
            // libgdiplus deleting fonts on the finalizer's thread while the window's thread made fonts
            // aborted the run now and then ("double free or corruption" in GdipDeleteFont).
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        // The program's one OutputWindow outlives a start: the controls of earlier windows, which it knows
        // through its events, are taken off them (they detach only through their explicit IDisposable).
        private static void detachOutput()
        {
            var output = Teldevex.Heureka.BaseLayer.EnvironmentHandling.OutputWindow.Instance;
            foreach (var field in output.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                field.SetValue(output, ((Delegate)field.GetValue(output))?.GetInvocationList()
                    .Where(d => !(d.Target is Control)).Aggregate((Delegate)null, Delegate.Combine));
        }

        protected IProjectService Projects => Service<IProjectService>.Get();

        // The main window's top menu of this text ("File", "Tools", ...).
        protected ToolStripMenuItem Menu(string text) =>
            Find<MenuStrip>(Form).First(m => m.Visible).Items.OfType<ToolStripMenuItem>().First(i => i.Text == text);

        // Clicks the item of this name (or text) under the menu, through any submenus between.
        protected void Click(ToolStripMenuItem menu, string item)
        {
            var found = Items(menu).First(i => i.Name == item || i.Text.Replace("&", "") == item);
            found.PerformClick();
            Application.DoEvents();
        }

        private static IEnumerable<ToolStripMenuItem> Items(ToolStripMenuItem menu)
        {
            foreach (var item in menu.DropDownItems.OfType<ToolStripMenuItem>())
            {
                yield return item;
                foreach (var inner in Items(item))
                    yield return inner;
            }
        }

        // The wizard pages on which File › New's wizard refused what was typed (its message closed).
        protected readonly List<int> Refused = new List<int>();

        // File › New, a blank project named so on a new SQLite forest database in Folder; with
        // emptyNameFirst the name is left empty until the wizard has refused it once.
        protected Project NewProject(string name, bool emptyNameFirst = false)
        {
            bool busy = false;
            Step = () =>
            {
                var wizard = Open<NewProjectWizard>();
                if (wizard == null)
                    return false;
                var pages = Find<Crownwood.DotNetMagic.Controls.WizardControl>(wizard).Single();
                var box = MessageBox();
                var tiny = Open<Teldevex.Heureka.BaseLayer.HeurekaForms.CreateForestDBTinyDialog>();
                if (box != null)
                {
                    Refused.Add(pages.SelectedIndex);
                    Post(box, () => box.Close());
                }
                else if (tiny != null)
                    Post(tiny, () => Find<Button>(tiny).Single(b => b.DialogResult == DialogResult.Yes).PerformClick());
                else if (!busy)
                {
                    if (pages.SelectedIndex == 0)
                        Find<RadioButton>(wizard).Single(r => r.Text == "Blank project").Checked = true;
                    // A main window that offers importers for the new forest: none (the don't-import button).
                    foreach (var dontImport in Find<RadioButton>(wizard).Where(r => Equals(r.Tag, -1)))
                        dontImport.Checked = true;
                    if (pages.SelectedIndex == 1)
                    {
                        Find<ComboBox>(wizard).Single(c => c.Name == "locationComboBox").Text = Folder;
                        Find<TextBox>(wizard).Single(t => t.Name == "nameTextBox").Text = emptyNameFirst && Refused.Count == 0 ? "" : name;
                    }
                    string button = Errors.Count > 0 ? "Cancel" : pages.SelectedIndex == pages.WizardPages.Count - 1 ? "Finish" : "Next >";
                    busy = true;
                    Post(wizard, () =>
                    {
                        Find<Button>(pages).Single(b => b.Text == button).PerformClick();
                        busy = false;
                    });
                }
                return false;
            };
            Click(Menu("File"), "newToolStripMenuItem");
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            return (Project)Projects.ActiveProject;
        }

        protected static void Post(Control control, Action action) => control.BeginInvoke(action);

        protected static T Open<T>() where T : Form => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);

        // The program's own message box (HeurekaMessageBox), if one is showing.
        protected static Form MessageBox() =>
            Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);

        protected static IEnumerable<T> Find<T>(Control parent) where T : Control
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
