/*
 * Tests for the project service, using a fresh temporary folder and a fresh ProjectService for
 * each test instance. The constructor registers the service with the service locator. Each test
 * then creates, saves, loads, zips or closes projects through it. Dispose releases the active
 * project, deletes the folder and resets the locator. The nested ThinningTable and SpeciesTable
 * are added to the control table manager by the tests that use them, and NoteItem is a
 * serializable project item that keeps its own changed flag so project-level change tracking can
 * be observed.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
using Xunit;

namespace PlanStart.Tests
{
    // The start's project handling: the project file and the project service (the domain layer's ProjectHandling).
    public class StartTests : IDisposable
    {
        /// <summary>
        /// A new Guid per instance keeps tests from sharing files; xUnit builds a new StartTests
        /// for every test, so each test also gets its own _folder and _service.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PlanStartTests", Guid.NewGuid().ToString());
        private readonly ProjectService _service = new ProjectService();

        public StartTests()
        {
            // The root provider must be configured before GetServiceManager is called, since the
            // manager comes from it as a singleton; the service is then added so code reaching the
            // project service through ServiceLocator finds this test's instance.
            var services = new ServiceCollection();
            services.AddSingleton<ServiceManager>();
            ServiceLocator.ConfigureRootProvider(services.BuildServiceProvider(), desktopMode: true);
            ServiceLocator.GetServiceManager().AddService(_service);
        }

        public void Dispose()
        {
            // An open project keeps its file open (asserted in the first test), so the active
            // project, if any, is disposed before the folder is deleted; projects that never
            // became active are disposed by the tests themselves.
            _service.ActiveProject?.Dispose();
            Directory.Delete(_folder, true);
            // Later tests get no project service: a main window closed there would ask about this test's project.
            ServiceLocator.ConfigureRootProvider(new ServiceCollection().AddSingleton<ServiceManager>().BuildServiceProvider(), desktopMode: true);
        }

        [Fact]
        public void SavedProjectLoadsBackWithItsItemsAndBecomesActive()
        {
            // The file's name gives the project's name: a project loaded from North.HeuLTP is
            // named "North".
            string file = Path.Combine(_folder, "North", "North.HeuLTP");
            var created = new List<IProject>();
            // The handlers run in the order added during NewProject, so "Created" is added before
            // the test adds "Second"; that order comes back after loading.
            _service.ProjectCreated += (s, e) => e.Project.AddItem(new NoteItem { Name = "Created", Text = "by a service" });
            _service.ProjectCreated += (s, e) => created.Add(e.Project);

            var project = (Project)_service.NewProject(file);
            project.AddItem(new NoteItem { Name = "Second", Text = "added later" });
            Guid guid = project.ProjectGuid;
            Assert.Equal(new[] { project }, created);
            // A new project starts out changed; Save clears the flag, including each item's
            // through SetSaved.
            Assert.True(project.IsChanged());
            project.Save();
            Assert.False(project.IsChanged());
            // The project keeps its file while it is open: a second user gets it read-only.
            Assert.True(PathValidator.IsFileOpen(file));
            project.Dispose();

            // Loading rebuilds NoteItem through its serialization constructor, which leaves
            // _changed false, so the loaded project reports no change.
            var loaded = (Project)_service.LoadProject(file, true);
            Assert.Same(loaded, _service.ActiveProject);
            Assert.Equal("North", loaded.Name);
            Assert.Equal(guid, loaded.ProjectGuid);
            Assert.False(loaded.ReadOnly);
            Assert.Equal(new[] { "Created", "Second" }, loaded.GetItems().Select(i => i.Name));
            Assert.Equal("added later", ((NoteItem)loaded.GetItem(typeof(NoteItem), "Second")).Text);
            // Initialize handed the loaded project to its items.
            Assert.Same(loaded, loaded.GetItem<NoteItem>().Project);
            Assert.False(loaded.IsChanged());
            // The loaded file heads the service's recent projects list.
            Assert.Equal(file, _service.GetRecentProjects()[0]);

            // A change inside an item is the project's change too, and reaches its listeners.
            var changes = new List<string>();
            loaded.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            // The Text setter raises ItemChanged; the project turns that into exactly one
            // PropertyChanged named "Items".
            loaded.GetItem<NoteItem>().Text = "edited";
            Assert.True(loaded.IsChanged());
            Assert.Equal(new[] { "Items" }, changes);
        }

        [Fact]
        public void ClosingTheActiveProjectCanBeCancelledOtherwiseItIsDisposed()
        {
            var first = (Project)_service.NewProject(Path.Combine(_folder, "A", "A.HeuLTP"));
            var second = (Project)_service.NewProject(Path.Combine(_folder, "B", "B.HeuLTP"));
            int changed = 0;
            bool cancel = true;
            // Counts only assignments that went through; the closing handler vetoes while cancel
            // is true.
            _service.ActiveProjectChanged += (s, e) => changed++;
            _service.ActiveProjectClosing += (s, e) => e.Cancel = cancel;

            // With no project active yet, the vetoing handler does not stop this first assignment:
            // changed becomes 1.
            _service.ActiveProject = first;
            Assert.Equal(1, changed);
            // Here the closing veto keeps first active, raises no change and leaves first
            // undisposed.
            _service.ActiveProject = second;
            Assert.Same(first, _service.ActiveProject);
            Assert.Equal(1, changed);
            Assert.False(first.IsDisposed);

            // With the veto lifted, clearing the active project disposes first and releases its
            // file; second never became active, so it is disposed by hand.
            cancel = false;
            _service.ActiveProject = null;
            Assert.Null(_service.ActiveProject);
            Assert.Equal(2, changed);
            Assert.True(first.IsDisposed);
            Assert.False(PathValidator.IsFileOpen(first.FileName));
            second.Dispose();
        }

        // File › Zip project (ProjectZipper): a project's LP model file that already lies in the project
        // folder stays there; only copies the zipper made itself are removed.
        [Fact]
        public void ZippingAProjectKeepsTheModelFileThatLiesInItsFolder()
        {
            string file = Path.Combine(_folder, "Z", "Z.HeuLTP");
            var project = (Project)_service.NewProject(file);
            project.Save();
            // The model file lies in the project's own folder, next to Z.HeuLTP, and is registered
            // through a ProjectModel item before zipping.
            string model = Path.Combine(_folder, "Z", "Default.xml");
            File.WriteAllText(model, "model");
            project.AddItem(new Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ProjectModel(project) { Filename = model });
            string zip = Path.Combine(_folder, "Z.zip");
            new ProjectZipper(project, zip).ZipProject();
            Assert.True(File.Exists(zip));
            Assert.True(File.Exists(model));
            project.Dispose();
        }

        // File › New with a saved project picked as the template (TemplateManager): the result variables
        // last chosen in it are taken, also by a project that has no result configuration yet.
        [Fact]
        public void AProjectFileAsTemplateGivesItsLastChosenResultVariablesToAProjectWithoutAResultConfiguration()
        {
            // The template is a saved and disposed project whose ResultConfiguration remembers
            // Volume (before treatment) as the last chosen result variable.
            string file = Path.Combine(_folder, "T", "T.HeuLTP");
            var source = (Project)_service.NewProject(file);
            var volume = new Teldevex.Heureka.DomainLayer.Forest.ResultProperty(typeof(Teldevex.Heureka.DomainLayer.Forest.ForestData).GetProperty("Volume"), Teldevex.Heureka.DomainLayer.CommonForestModels.TreatmentUnitResultType.Before);
            source.AddItem(new Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration(source) { LastSelectedResultProperties = new Teldevex.Heureka.DomainLayer.Forest.ResultPropertyCollection(new[] { volume }) });
            source.Save();
            source.Dispose();
            var target = (Project)_service.NewProject(Path.Combine(_folder, "U", "U.HeuLTP"));
            // The target starts without a ResultConfiguration; LoadFromTemplate returns true and
            // leaves it one holding just Volume.
            Assert.Null(target.GetItem<Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration>());
            Assert.True(TemplateManager.LoadFromTemplate(target, file));
            Assert.Equal("Volume", Assert.Single(target.GetItem<Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration>().LastSelectedResultProperties).PropertyName);
            target.Dispose();
        }

        [Fact]
        public void ControlCategoriesKeepTheirTablesThroughTheProjectFileAndTakeDefaultOnlyTablesFromTheDefault()
        {
            ControlTableManager.LoadControlTables();
            // The program's tables may be loaded already (by its start, in another test): these tests' own join them.
            ControlTableManager.AddControlTable(typeof(ThinningTable));
            ControlTableManager.AddControlTable(typeof(SpeciesTable));
            string file = Path.Combine(_folder, "C", "C.HeuLTP");
            var project = (Project)_service.NewProject(file);
            var defaults = ControlCategory.GetDefault(project);
            // GetDefault hands back the same default category on every call.
            Assert.Same(defaults, ControlCategory.GetDefault(project));
            defaults.GetControlTable<ThinningTable>().MinimumAge = 40;
            defaults.GetControlTable<SpeciesTable>().Species = "Pine";
            var thin = new ControlCategory("Thin", ControlCategoryType.ControlCategory, false);
            project.AddItem(thin);
            // SpeciesTable is marked DefaultCategoryOnly, so a non-default category holds no copy
            // of its own when asked with false.
            Assert.Null(thin.GetControlTable(typeof(SpeciesTable), false));
            project.Save();
            project.Dispose();

            var loaded = _service.LoadProject(file, true);
            var loadedDefault = ControlCategory.GetDefault(loaded);
            var loadedThin = (ControlCategory)loaded.GetItem(typeof(ControlCategory), thin.Guid);
            // Category numbers follow creation: the default is 1 and Thin, added after it, is 2.
            Assert.Equal(new[] { 1, 2 }, new[] { loadedDefault.ControlCategoryNo, loadedThin.ControlCategoryNo });
            Assert.Equal(40, loadedDefault.GetControlTable<ThinningTable>().MinimumAge);
            // Thin's own ThinningTable was never changed, so it keeps the DefaultValue of 30 while
            // the default keeps 40.
            Assert.Equal(30, loadedThin.GetControlTable<ThinningTable>().MinimumAge);
            // A default-only table is shared: Thin answers with the default's own SpeciesTable
            // instance, so it reads "Pine".
            Assert.Same(loadedDefault.GetControlTable<SpeciesTable>(), loadedThin.GetControlTable<SpeciesTable>());
            Assert.Equal("Pine", loadedThin.GetControlTable<SpeciesTable>().Species);
            // The set names the species table by its Description. Although Species was changed to
            // "Pine", among these tests' two tables the default's result holds only ThinningTable
            // with MinimumAge.
            var changed = ControlCategory.GetNonDefaultSettings(loaded, new HashSet<string> { "Species table" });
            // Among these tests' own tables (the program's may be loaded too).
            Assert.Equal(new[] { "MinimumAge" }, changed[loadedDefault].Single(t => t.Key is ThinningTable || t.Key is SpeciesTable).Value);
            Assert.False(changed.TryGetValue(loadedThin, out var thinChanges) && thinChanges.Keys.Any(t => t is ThinningTable || t is SpeciesTable));
        }

        [Fact]
        public void SaveAsPutsTheProjectInItsOwnFolderAndAClosedProjectLeavesTheService()
        {
            // Created without a file name; SaveAs supplies both folder and name.
            var project = (Project)_service.NewProject();
            _service.ActiveProject = project;
            var saved = new List<IProject>();
            _service.ProjectSaved += (s, e) => saved.Add(e.Project);

            var saveAs = new SaveProjectAsCommand(project, true);
            saveAs.SaveAs(_folder, "Project1");
            // BuildProjectFilename gives the path SaveAs used, so the test can check the file and
            // the project's FileName against it.
            string file = ProjectFileManager.BuildProjectFilename(_folder, "Project1");
            Assert.True(saveAs.Saved);
            Assert.Equal(file, project.FileName);
            Assert.True(File.Exists(file));
            Assert.Equal(new[] { project }, saved);
            // The folder now holds a project, so a new project may not go there.
            Assert.False(ProjectFileManager.ValidateProjectLocation(file));
            Assert.True(ProjectFileManager.ValidateProjectLocation(ProjectFileManager.BuildProjectFilename(_folder, "North")));
            // Project1 already exists in _folder, so the next generated name is Project2.
            Assert.Equal("Project2", ProjectFileManager.GenerateProjectName(_folder, "Project"));
            // An empty name and a name containing a path separator are both rejected as file
            // names.
            Assert.False(ProjectFileManager.ValidateProjectNameAsFileName("", out _));
            Assert.False(ProjectFileManager.ValidateProjectNameAsFileName("a/b", out _));

            // Nothing is unsaved, so closing asks nothing.
            Assert.True(ProjectChecker.CheckForUnsavedChanges());
            // Closing the active project leaves the service without one and disposes the project.
            new CloseProjectCommand(project).Do();
            Assert.Null(_service.ActiveProject);
            Assert.True(project.IsDisposed);
        }

        [Fact]
        public void CategoryExplorerFollowsTheActiveProjectAndItsCategories()
        {
            ControlTableManager.LoadControlTables();
            // The program's tables may be loaded already (by its start, in another test): these tests' own join them.
            ControlTableManager.AddControlTable(typeof(ThinningTable));
            ControlTableManager.AddControlTable(typeof(SpeciesTable));
            Func<string, bool> ownTable = text => text == "Species table" || text == nameof(ThinningTable);
            using (var form = new System.Windows.Forms.Form())
            {
                // With OnlyDefaultControlTables false, non-default categories list their own
                // tables too.
                var explorer = new CategoryExplorerControl { OnlyDefaultControlTables = false };
                form.Controls.Add(explorer);
                form.Show();
                var tree = explorer.Controls.OfType<Crownwood.DotNetMagic.Controls.TreeControl>().Single();
                // No active project means an empty tree; setting one fills it, and clearing it at
                // the end empties it again.
                Assert.Empty(tree.Nodes);
                var project = (Project)_service.NewProject(Path.Combine(_folder, "E", "E.HeuLTP"));
                _service.ActiveProject = project;

                // One root per category type; the default categories are made for the tree.
                Assert.Equal(new[] { "Control Categories", "Domain Settings" }, tree.Nodes.Select(n => n.Text));
                var defaults = tree.Nodes[0].Nodes.Single();
                Assert.Same(ControlCategory.GetDefault(project), defaults.Tag);
                // The filter keeps only these tests' two tables, since the program's tables may be
                // listed as well; the species table shows under its Description.
                Assert.Equal(new[] { "Species table", nameof(ThinningTable) }, defaults.Nodes.Select(n => n.Text).Where(ownTable));

                project.AddItem(new ControlCategory("Thin", ControlCategoryType.ControlCategory, false));
                Assert.Equal(new[] { "Default", "Thin" }, tree.Nodes[0].Nodes.Select(n => n.Text));
                // A category of its own holds only the tables that are not the default's alone.
                Assert.Equal(new[] { nameof(ThinningTable) }, tree.Nodes[0].Nodes[1].Nodes.Select(n => n.Text).Where(ownTable));

                object selected = null;
                explorer.SelectedItemChanged += (s, e) => selected = e.Object;
                // Selecting a table node raises SelectedItemChanged with that table instance, here
                // the default's ThinningTable.
                tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes.Cast<Crownwood.DotNetMagic.Controls.Node>().Single(n => n.Text == nameof(ThinningTable));
                Assert.Same(ControlCategory.GetDefault(project).GetControlTable<ThinningTable>(), selected);

                _service.ActiveProject = null;
                Assert.Empty(tree.Nodes);
            }
        }

        /// <summary>
        /// Test-only control table. A category that never sets MinimumAge reads 30 from
        /// DefaultValue.
        /// </summary>
        [ControlTable]
        public class ThinningTable : ControlTable
        {
            [DefaultValue(30)]
            public int MinimumAge { get; set; }
            public override int GetLatestVersion() => 1;
        }

        /// <summary>
        /// Kept only in the default category and shown in the explorer and in GetNonDefaultSettings
        /// under its Description, "Species table".
        /// </summary>
        [ControlTable(DefaultCategoryOnly = true)]
        [Description("Species table")]
        public class SpeciesTable : ControlTable
        {
            [DefaultValue("Spruce")]
            public string Species { get; set; }
            public override int GetLatestVersion() => 1;
        }

        /// <summary>
        /// Project item with its own serialization. Name, Guid and Text are stored, while Project
        /// is set again through ProjectLoaded after loading.
        /// </summary>
        [Serializable]
        private class NoteItem : IProjectItem, ISerializable
        {
            private string _text;
            /// <summary>
            /// Starts true so a new note makes its project changed; the deserialization constructor
            /// and SetSaved clear it.
            /// </summary>
            private bool _changed = true;

            public NoteItem()
            {
                Guid = Guid.NewGuid();
            }

            /// <summary>
            /// Used when a project file is read; restores the stored Guid in place of making a new
            /// one.
            /// </summary>
            private NoteItem(SerializationInfo info, StreamingContext context)
            {
                Name = info.GetString("Name");
                Guid = (Guid)info.GetValue("Guid", typeof(Guid));
                _text = info.GetString("Text");
                _changed = false;
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("Name", Name);
                info.AddValue("Guid", Guid);
                info.AddValue("Text", _text);
            }

            public event EventHandler ItemChanged;
            public string Name { get; set; }
            public Guid Guid { get; }
            public IProject Project { get; private set; }

            /// <summary>
            /// Each set, even to the same text, marks the note changed and raises ItemChanged,
            /// which the project passes on as its own change.
            /// </summary>
            public string Text
            {
                get => _text;
                set
                {
                    _text = value;
                    _changed = true;
                    ItemChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            public bool IsChanged() => _changed;
            public void SetSaved() => _changed = false;
            public void ProjectLoaded(IProject project) => Project = project;
        }
    }
}
