/*
 * Drives the ExtendedMainForm through the shared harness by clicking its menus and checking what
 * they leave behind. When a click opens dialogs, the test sets Step to a lambda that looks at the
 * open windows and posts one click or close at a time. Local flags or counters captured by that
 * lambda record how far the dialog sequence has got, so each posted action happens only after the
 * previous one has taken effect. Each test then asserts that Errors is empty and checks the
 * resulting project, configuration or menu state.
 */
using System.Windows.Forms;
using Teldevex.Heureka.ApplicationLayer.Common;
using Xunit;

namespace PlanStart.Tests
{
    // The common application layer's ExtendedMainForm, the main window that hosts the data management jobs, made after
    // PlanStart's start in place of PlanStart's window, as ExtendedStart's Main makes it.
    public class ExtendedMainFormTests : ProgramHarness
    {
        /// <summary>
        /// xUnit constructs this class once per test, so each test passes the harness its own
        /// factory for the main window.
        /// </summary>
        public ExtendedMainFormTests() : base(() => new ExtendedMainForm())
        {
        }

        // Each item of the Data management menu, on a project made through File › New, opens the
        // window or the page of its job (closed again here).
        [Fact]
        public void EachDataManagementItemOpensItsJob()
        {
            // The menu is found by name on the first visible strip before any project exists,
            // because the items themselves do not depend on the project.
            var menu = Find<MenuStrip>(Form).First(m => m.Visible).Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "dataManagementToolStripMenuItem");
            // A project is opened first because items that work on the forest database stay
            // disabled without one, as the Impute test shows.
            NewProject("North");
            var opened = new List<string>();
            // leaves flattens submenus in place, so the expected list below follows the menu from
            // top to bottom with each submenu's items where the submenu sits.
            foreach (var item in leaves(menu))
            {
                // These snapshots of the open windows and the main form's controls let the test
                // treat anything not in them as the job's window or page.
                var before = Application.OpenForms.Cast<Form>().ToList();
                var pages = Find<UserControl>(Form).ToList();
                string seen = null;
                // close records only the first new visible window's type name and posts its Close.
                // It returns false in every case, whereas the other tests' steps return true after
                // their final action.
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
                // A job that shows a modal dialog does not return from PerformClick until the
                // dialog is closed, so close must already be the Step before the click.
                Step = close;
                item.PerformClick();
                Application.DoEvents();
                // Calling close directly catches a window that appears after the click returns.
                // The second DoEvents lets the posted Close run before the next item is tried.
                close();
                Application.DoEvents();
                // Clearing Step stops close from acting on windows opened by later code.
                Step = null;
                // If no window appeared, the first new UserControl in the main form is taken as
                // the job's page. If there is neither, null is added and the comparison fails at
                // that position.
                opened.Add(seen ?? Find<UserControl>(Form).Except(pages).FirstOrDefault()?.GetType().Name);
            }
            // Joining with a separator puts every collected error, not just the first, into the
            // failure message.
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            // The names are compared in order. Entries repeat where two items open the same type,
            // for example TreatmentProposalDialog and RemoveStandRegisterDialog.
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

        // Data management › Select databases, the result and then the forest database on the SQLite page's
        // preselected choice, "Create a new database in the project folder", OK: both name the project's
        // own Databases files, as File › New made them, and the area keeps its areas.
        [Fact]
        public void SelectDatabasesInTheProjectFolderNamesTheProjectsDatabases()
        {
            var project = NewProject("North");
            var area = project.GetItem<Teldevex.Heureka.DomainLayer.Forest.AnalysisArea>();
            // A stand and the root areas are added so the area list is not empty. The list copied
            // on the next line is compared at the end to show that switching databases kept the
            // areas.
            ForestTests.addStands(area.ForestDb, "S1");
            area.AddAreas(area.GetRootAreas());
            var areas = area.Areas.ToList();
            string[] links = { "selectTargetLinkLabel", "selectForestDbLinkLabel" };
            // clicked counts the links opened and answered counts the SelectDbDialogs confirmed.
            // answered < clicked means the latest link's dialog is still waiting for OK, and
            // equality means the next link can be opened. Trace: 0/0 opens link 0 (1/0), OK gives
            // 1/1, link 1 gives 2/1, OK gives 2/2, and then 2 == links.Length posts OK on the
            // outer dialog.
            int clicked = 0, answered = 0;
            Step = () =>
            {
                var dbs = Open<Teldevex.Heureka.DomainLayer.ProjectHandling.UI.SelectDatabasesDialog>();
                var select = Open<Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration.SelectDbDialog>();
                // The answered guard keeps OK from being posted a second time while the select
                // dialog is still closing.
                if (select != null && answered < clicked)
                {
                    answered++;
                    Post(select, () => Find<Button>(select).Single(b => b.Name == "btnOk").PerformClick());
                }
                else if (select == null && dbs != null && answered == clicked)
                {
                    if (clicked == links.Length)
                    {
                        Post(dbs, () => Find<Button>(dbs).Single(b => b.Name == "okButton").PerformClick());
                        return true;
                    }
                    // The post-increment reads the link name at the old index.
                    string name = links[clicked++];
                    var link = Find<LinkLabel>(dbs).Single(l => l.Name == name);
                    // LinkLabel has no public way to click a link, so its protected OnLinkClicked
                    // is invoked by reflection with the first link. This raises LinkClicked on the
                    // dialog's own message loop.
                    Post(dbs, () => typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }));
                }
                return false;
            };
            Click(Menu("Data management"), "_selectDatabasesToolStripMenuItem");
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            // The file path is taken from the SQLite connection string's Data Source.
            string file(Teldevex.Heureka.BaseLayer.DbHandling.DBInfo info) => new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder(info.ConnectionString).DataSource;
            Assert.Equal(Path.Combine(project.Directory, "Databases", "ResultDb.db"), file(project.GetItem<Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration>().TargetDb));
            Assert.Equal(Path.Combine(project.Directory, "Databases", "ForestDb.db"), file(area.ForestDb));
            Assert.Equal(areas, area.Areas);
        }

        // Data management › Select databases, the forest database as a new SQLite file under a name that a folder
        // already has, OK and Yes to creating it: the creation fails, the dialog says so and stays open.
        [Fact]
        public void AForestDatabaseThatCannotBeCreatedLeavesTheSelectDialogOpen()
        {
            NewProject("North");
            // A folder named Taken.db stops a SQLite file from being created under that name.
            var taken = Directory.CreateDirectory(Path.Combine(Folder, "Taken.db")).FullName;
            string shown = null;
            bool clicked = false, typed = false, confirmed = false, created = false, stillOpen = false;
            Step = () =>
            {
                var dbs = Open<Teldevex.Heureka.DomainLayer.ProjectHandling.UI.SelectDatabasesDialog>();
                var select = Open<Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration.SelectDbDialog>();
                var tiny = Open<Teldevex.Heureka.BaseLayer.HeurekaForms.CreateForestDBTinyDialog>();
                var box = MessageBox();
                // A message box is handled before anything else. The test records its text and
                // whether the select dialog was still open when the box appeared.
                if (box != null)
                {
                    (shown, stillOpen) = (box.Text, select != null);
                    Post(box, () => box.Close());
                }
                else if (tiny != null && !created)
                {
                    created = true;
                    // The Yes button on the creation prompt is clicked once. created then moves
                    // the next pass on to cancelling the select dialog.
                    Post(tiny, () => Find<Button>(tiny).Single(b => b.DialogResult == DialogResult.Yes).PerformClick());
                }
                else if (select != null && created && tiny == null)
                    Post(select, () => Find<Button>(select).Single(b => b.Name == "btnCancel").PerformClick());
                else if (select != null && !typed)
                {
                    // The new-database choice, then (on a later tick) the name.
                    var choice = Find<RadioButton>(select).Single(r => r.Name == "_createNewDbButton");
                    // typed becomes true only if the radio button was already checked when this
                    // pass began. The first pass checks it, and a later pass sets the path to the
                    // folder, so typed never runs ahead of the posted change.
                    typed = choice.Checked;
                    Post(select, () => { if (choice.Checked) panel(select).SetConnection(Teldevex.Heureka.BaseLayer.Database.Common.DbConnectionStringBuilder.Sqlite(taken)); else choice.Checked = true; });
                }
                else if (select != null && !confirmed && select.ConnectionString.Contains(taken) && panel(select).DatabaseIsValid)
                {
                    confirmed = true;
                    Post(select, () => Find<Button>(select).Single(b => b.Name == "btnOk").PerformClick());
                }
                else if (select == null && dbs != null && typed)
                {
                    Post(dbs, () => Find<Button>(dbs).Single(b => b.Name == "cancelButton").PerformClick());
                    return true;
                }
                else if (select == null && dbs != null && !clicked)
                {
                    clicked = true;
                    var link = Find<LinkLabel>(dbs).Single(l => l.Name == "selectForestDbLinkLabel");
                    Post(dbs, () => typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }));
                }
                return false;
            };
            Click(Menu("Data management"), "_selectDatabasesToolStripMenuItem");
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            // shown holds the Text of the box that was seen, and stillOpen shows that the failure
            // did not close the select dialog.
            Assert.Equal("Opening the database failed", shown);
            Assert.True(stillOpen);
        }

        // Data management › Impute, as the other items that work on the forest database, can be clicked only
        // once a project with one is open.
        [Fact]
        public void ImputeIsOfferedOnlyOnceAProjectHasAForestDatabase()
        {
            var impute = leaves(Menu("Data management")).Single(i => i.Name == "_imputeToolStripMenuItem");
            // The item is found through nested submenus and is disabled before a project exists.
            Assert.False(impute.Enabled);
            NewProject("North");
            Assert.True(impute.Enabled);
        }

        // Data management › Select databases, another SQLite file opened as the forest database, then the
        // dialog closed through its title bar: the project keeps its own forest database, as with Cancel.
        [Fact]
        public void ClosingTheSelectDialogThroughItsTitleBarKeepsTheProjectsDatabases()
        {
            var project = NewProject("North");
            var area = project.GetItem<Teldevex.Heureka.DomainLayer.Forest.AnalysisArea>();
            string before = area.ForestDb.ConnectionString, other = Path.Combine(Folder, "Other.db");
            // A copy of the project's own forest database is made so that Other.db is a valid
            // SQLite database the panel can accept.
            File.Copy(new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder(before).DataSource, other);
            bool clicked = false, chosen = false;
            Step = () =>
            {
                var dbs = Open<Teldevex.Heureka.DomainLayer.ProjectHandling.UI.SelectDatabasesDialog>();
                var select = Open<Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration.SelectDbDialog>();
                if (select != null && !chosen)
                {
                    var choice = Find<RadioButton>(select).Single(r => r.Name == "_openExistingDatabase");
                    if (!choice.Checked)
                        Post(select, () => choice.Checked = true);
                    else if (!select.ConnectionString.Contains(other))
                        Post(select, () => panel(select).SetConnection(Teldevex.Heureka.BaseLayer.Database.Common.DbConnectionStringBuilder.Sqlite(other)));
                    else if (panel(select).DatabaseIsValid)
                    {
                        chosen = true;
                        Post(select, () => Find<Button>(select).Single(b => b.Name == "btnOk").PerformClick());
                    }
                }
                else if (select == null && dbs != null && chosen && area.ForestDb.ConnectionString.Contains(other))
                {
                    // Close() is used instead of a button, matching a close through the title bar.
                    Post(dbs, () => dbs.Close());
                    return true;
                }
                else if (select == null && dbs != null && !clicked)
                {
                    clicked = true;
                    var link = Find<LinkLabel>(dbs).Single(l => l.Name == "selectForestDbLinkLabel");
                    Post(dbs, () => typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }));
                }
                return false;
            };
            Click(Menu("Data management"), "_selectDatabasesToolStripMenuItem");
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.True(chosen);
            Assert.Equal(before, area.ForestDb.ConnectionString);
        }

        // Data management › Select databases with a recent SQLite database stored, another SQLite file opened as the
        // forest database: once the file is checked, the drop-down still lists the recent database.
        [Fact]
        public void OpeningASQLiteFileKeepsTheRecentDatabasesInTheList()
        {
            var project = NewProject("North");
            var recent = Teldevex.Heureka.BaseLayer.ConfigurationHandling.Configuration.Instance.GetStore("Recent Databases");
            // The recent entry is written to the configuration store before the dialog opens, so
            // the drop-down has it to list.
            recent.SetString("RecentDbUnknownSQLite0", Path.Combine(Folder, "RECENT.DB"));
            string other = Path.Combine(Folder, "Other.db");
            File.Copy(new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder(project.GetItem<Teldevex.Heureka.DomainLayer.Forest.AnalysisArea>().ForestDb.ConnectionString).DataSource, other);
            List<string> listed = null;
            bool clicked = false;
            Step = () =>
            {
                var dbs = Open<Teldevex.Heureka.DomainLayer.ProjectHandling.UI.SelectDatabasesDialog>();
                var select = Open<Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration.SelectDbDialog>();
                if (select != null && listed == null)
                {
                    var choice = Find<RadioButton>(select).Single(r => r.Name == "_openExistingDatabase");
                    if (!choice.Checked)
                        Post(select, () => choice.Checked = true);
                    else if (!select.ConnectionString.Contains(other))
                        Post(select, () => panel(select).SetConnection(Teldevex.Heureka.BaseLayer.Database.Common.DbConnectionStringBuilder.Sqlite(other)));
                    else if (panel(select).DatabaseIsValid)
                    {
                        // listed is set before the action is posted, so the next pass skips this
                        // branch while the read and the Cancel are still pending. The next branch
                        // then cancels the outer dialog.
                        listed = new List<string>();
                        Post(select, () =>
                        {
                            listed.AddRange(Find<ComboBox>(panel(select)).Single(c => c.Name == "_databaseComboBox").Items.Cast<string>());
                            Find<Button>(select).Single(b => b.Name == "btnCancel").PerformClick();
                        });
                    }
                }
                else if (select == null && dbs != null && listed != null)
                {
                    Post(dbs, () => Find<Button>(dbs).Single(b => b.Name == "cancelButton").PerformClick());
                    return true;
                }
                else if (select == null && dbs != null && !clicked)
                {
                    clicked = true;
                    var link = Find<LinkLabel>(dbs).Single(l => l.Name == "selectForestDbLinkLabel");
                    Post(dbs, () => typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }));
                }
                return false;
            };
            Click(Menu("Data management"), "_selectDatabasesToolStripMenuItem");
            Step = null;
            // The entry is removed before the assertions, so a failing assert does not leave it in
            // the configuration.
            recent.Remove("RecentDbUnknownSQLite0");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            // The list must hold exactly the stored entry, upper-cased. Other.db is not expected
            // among the items.
            Assert.Equal(new[] { Path.Combine(Folder, "RECENT.DB").ToUpper() }, listed);
        }

        // File › New Default Project..., under File › New, is there to click.
        [Fact]
        public void TheFileMenuOffersNewDefaultProjectUnderNew()
        {
            // Only the first two items are taken. The & is stripped from each text because it
            // marks a mnemonic.
            var items = Menu("File").DropDownItems.OfType<ToolStripItem>().Take(2).ToList();
            Assert.Equal(new[] { "New", "New Default Project..." }, items.Select(i => i.Text.Replace("&", "")));
            // The second item is checked as enabled without a project open.
            Assert.True(items[1].Enabled);
        }

        /// <summary>
        /// Single throws if the select dialog does not show exactly one SQLite panel.
        /// </summary>
        private static Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration.SqliteConfigurationPanel panel(Form select) =>
            Find<Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration.SqliteConfigurationPanel>(select).Single();

        /// <summary>
        /// Items with sub-items are replaced by their own leaves. Separators and other non-menu
        /// items are dropped by OfType.
        /// </summary>
        private static IEnumerable<ToolStripMenuItem> leaves(ToolStripMenuItem menu) =>
            menu.DropDownItems.OfType<ToolStripMenuItem>().SelectMany(i => i.HasDropDownItems ? leaves(i) : new[] { i });
    }
}
