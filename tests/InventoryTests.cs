using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Inventory;
using Teldevex.Heureka.DomainLayer.Inventory.UI;
using Teldevex.Heureka.DomainLayer.StratificationPackage;
using Teldevex.Heureka.DomainLayer.StratificationPackage.IO;
using Teldevex.Heureka.DomainLayer.StratificationPackage.UI;
using Xunit;

namespace PlanStart.Tests
{
    // Inventory (the inventory part) and sample design (the stratification package): each job through the class its page, wizard or
    // dialog runs, on a SQLite forest database the program creates, with one stand register of two
    // stands ("1 1 1" and "1 2 1", named as the field file's map, department and unit ids).
    public class InventoryTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PlanStartInventory", Guid.NewGuid().ToString("N"));
        private readonly IServiceProvider _savedProvider = ServiceLocator.IsConfigured ? ServiceLocator.Provider : null;
        private readonly DBInfo _db;

        public InventoryTests()
        {
            Directory.CreateDirectory(_folder);
            // The sample design reads its stands through the forest service, as in the program.
            ServiceLocator.ConfigureRootProvider(new ServiceCollection().AddSingleton<ServiceManager>().BuildServiceProvider(), desktopMode: true);
            ServiceLocator.GetServiceManager().AddService(new ForestService());
            _db = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite, DbConnectionStringBuilder.Sqlite(Path.Combine(_folder, "forest.db")));
            using (var db = _db.CreateForestContext())
            {
                db.CreateDatabase();
                db.StandRegisters.Add(new StandRegisterEntity { StandRegisterId = 1, Description = "Register" });
                db.StandObjects.Add(new StandObjectEntity { StandObjectGuid = Guid.NewGuid(), StandRegisterId = 1, StandId = "1 1 1", TotalArea = 10, ProductiveArea = 9 });
                db.StandObjects.Add(new StandObjectEntity { StandObjectGuid = Guid.NewGuid(), StandRegisterId = 1, StandId = "1 2 1", TotalArea = 20, ProductiveArea = 18 });
                db.SaveChanges();
            }
        }

        public void Dispose()
        {
            ServiceLocator.ConfigureRootProvider(_savedProvider ?? new ServiceCollection().AddSingleton<ServiceManager>().BuildServiceProvider(), desktopMode: true);
            Directory.Delete(_folder, true);
        }

        // The sample design wizard's pages: stand register, the default domain's table with all
        // its cells in one new stratum, two sample stands allocated and drawn.
        private Stratification newSampleDesign()
        {
            var design = Stratification.NewStratification(_db, "tester");
            design.Description = "Design";
            design.StandRegisterId = 1;
            var domain = design.DomainList.Single();
            var stratum = domain.NewStratum();
            foreach (Cell cell in domain.Table)
            {
                cell.Stratum = stratum;
                stratum.AddCell(cell);
            }
            design.DesiredTotalNoOfSamples = 2;
            design.AllocateNoOfSampleStandsPerStratum(Stratification.AllocationMode.Proportional);
            Assert.True(design.IsSampleStandsPossible(out string message), message);
            design.SampleStands();
            return design;
        }

        /// <summary>
        /// Sample design (the start page's New, its wizard's pages): the default domain's table
        /// classes the stands by its conditions, every stand lands in a stratum and is sampled.
        /// </summary>
        [Fact]
        public void SampleDesign_EveryStandInAStratumAndSampled()
        {
            var design = newSampleDesign();
            Assert.Equal(2, design.Stands.Count);
            Assert.True(design.IsEveryStandAssigned());
            Assert.Equal(new[] { "1 1 1", "1 2 1" }, design.GetSampledStands().Select(s => s.Stand.StandId).OrderBy(s => s));

        }

        /// <summary>
        /// Sample design, the strata page: a stratum of both stands, its variance of the allocation
        /// variable (volume, 90 in each) over their productive areas (9 and 18 ha):
        /// Σm·Σ(y²/m) − (Σy)² = 27·1350 − 180².
        /// </summary>
        [Fact]
        public void SampleDesign_StratumVarianceOfTheStandsVolumes()
        {
            using (var db = _db.CreateForestContext())
            {
                db.StandObjects.ToList().ForEach(s => s.Volume = 90);
                db.SaveChanges();
            }
            var design = Stratification.NewStratification(_db, "tester");
            design.StandRegisterId = 1;
            var domain = design.DomainList.Single();
            var stratum = domain.NewStratum();
            foreach (Cell cell in domain.Table)
            {
                cell.Stratum = stratum;
                stratum.AddCell(cell);
            }
            Assert.Equal(Math.Sqrt(4050), stratum.Variance, 6);
        }

        /// <summary>
        /// Import field data, reading alone (no inventory given): post types 1 to 7 of two stands
        /// are read without error; InventConfig.txt beside the file moves a field (the unit's area
        /// to empty columns, which its check then refuses); a record of an unknown post type is a
        /// row error naming it, and the other rows are still read.
        /// </summary>
        [Fact]
        public void FieldFile_PostTypesOneToSeven_InventConfigMovesAField_UnknownPostTypeIsARowError()
        {
            string file = Path.Combine(_folder, "field.txt");
            var none = new ReadOnlyCollection<InventoryStandObject>(new InventoryStandObject[0]);
            File.WriteAllLines(file, FieldFile());
            var importer = new InventDataImporter(null);
            importer.Import(file, null, Guid.Empty, none);
            Assert.False(importer.ImportErrors.HasErrors, importer.ImportErrors.ToString());
            Assert.Equal(2, importer.NumTreatmentUnitsImported);

            File.WriteAllLines(Path.Combine(_folder, "InventConfig.txt"), new[] { "[InventTreatmentUnit]", "Area = 90-93" });
            importer.Import(file, null, Guid.Empty, none);
            Assert.Contains("Invalid area", importer.ImportErrors.ToString());
            File.Delete(Path.Combine(_folder, "InventConfig.txt"));

            File.WriteAllLines(file, FieldFile().Concat(new[] { Record(Id(2, 1, 9)) }));
            importer.Import(file, null, Guid.Empty, none);
            Assert.Equal(1, importer.ImportErrors.Count);
            Assert.Contains("Unknown post type: 9", importer.ImportErrors.ToString());
            Assert.Equal(2, importer.NumTreatmentUnitsImported);
        }

        /// <summary>
        /// Import field data: a unit record of an older, shorter form that ends on the first
        /// column of its county (a one-digit county) is read, not refused as a row error.
        /// </summary>
        [Fact]
        public void FieldFile_UnitRecordEndingOnItsCountysFirstColumn_IsRead()
        {
            string file = Path.Combine(_folder, "field.txt");
            var lines = FieldFile().ToList();
            lines[0] = lines[0].Substring(0, 72) + "5";
            File.WriteAllLines(file, lines);
            var importer = new InventDataImporter(null);
            importer.Import(file, null, Guid.Empty, new ReadOnlyCollection<InventoryStandObject>(new InventoryStandObject[0]));
            Assert.False(importer.ImportErrors.HasErrors, importer.ImportErrors.ToString());
            Assert.Equal(2, importer.NumTreatmentUnitsImported);
        }

        /// <summary>
        /// The inventory's round on the forest database, as its start page runs it: the sample
        /// design saved (wizard Finish) and to a .strat file, read back as a new design of the
        /// same strata; New inventory on it (one inventory stand a sample stand);
        /// Set up plots generated as the design gives them; Export for plot positioning; Import
        /// field data of the two stands; read back with its units and trees; Delete removes it.
        /// </summary>
        [Fact]
        public void Inventory_NewPlotsExportFieldDataAndDelete_OnTheForestDatabase()
        {
            var design = newSampleDesign();
            design.Save();
            string strat = Path.Combine(_folder, "design.strat");
            StratificationIOHandler.SaveStratificationToFile(design, strat);
            var loaded = StratificationIOHandler.LoadStratificationFromFile(strat, _db);
            Assert.NotEqual(design.Guid, loaded.Guid);
            Assert.Equal(("Design", 2), (loaded.Description, loaded.Stands.Count));
            Assert.Equal(design.Strata.Select(s => s.StratumNo), loaded.Strata.Select(s => s.StratumNo));
            // Sampled stands keep their stratum under its new key.
            Assert.NotEmpty(loaded.GetSampledStands());
            var inventory = Inventory.NewInventory(_db, "tester", "Inventory", design);
            inventory.Save();
            Assert.Equal(2, inventory.Stands.Count);

            new PlotManager(inventory, PlotManager.PlotManagerAction.AutoGenerate, null).DoWork();
            Assert.Equal(InventoryState.ReadyForInventory, inventory.State);
            string plots = Path.Combine(_folder, "plots.csv");
            new PlotManager(inventory, PlotManager.PlotManagerAction.Export, plots).DoWork();
            Assert.Equal(3, File.ReadAllLines(plots).Length);

            string file = Path.Combine(_folder, "field.txt");
            File.WriteAllLines(file, FieldFile());
            var importer = new InventDataImporter(_db);
            importer.Import(file, null, inventory.InventoryGuid, inventory.Stands);
            Assert.False(importer.ImportErrors.HasErrors, importer.ImportErrors.ToString());
            inventory.State = InventoryState.ReadyForCalibration;
            inventory.Save();
            inventory.ResetInitializedStatus();
            Assert.Equal(new[] { "1 1 1", "1 2 1" }, inventory.TreatmentUnits.Select(t => t.Description.Trim()).OrderBy(d => d));

            inventory.Delete();
            using (var db = new Microsoft.Data.Sqlite.SqliteConnection(_db.ConnectionString))
            {
                db.Open();
                var count = db.CreateCommand();
                count.CommandText = "SELECT (SELECT COUNT(*) FROM Inventory) + (SELECT COUNT(*) FROM InvTreatmentUnit) + (SELECT COUNT(*) FROM InvTree)";
                Assert.Equal(0L, count.ExecuteScalar());
            }
        }

        // A field record: each value right-aligned in its columns (1-based, inclusive).
        internal static string Record(params (int from, int to, object value)[] fields)
        {
            var line = Enumerable.Repeat(' ', fields.Max(f => f.to)).ToArray();
            foreach (var (from, to, value) in fields)
                value.ToString().PadLeft(to - from + 1).CopyTo(0, line, from - 1, to - from + 1);
            return new string(line);
        }

        // Map 1, department (stand), unit 1, plot, post type.
        internal static (int, int, object)[] Id(int department, int plot, int postType, params (int, int, object)[] fields) =>
            new (int, int, object)[] { (1, 6, 1), (7, 12, department), (13, 14, 1), (15, 17, plot == 0 ? "" : plot.ToString()), (18, 19, postType) }.Concat(fields).ToArray();

        // Two stands of one plot each: unit (1), plot (2), stems (3), sample tree (4), plant
        // data (5), main plants (6), bi plants (7).
        internal static IEnumerable<string> FieldFile()
        {
            foreach (int stand in new[] { 1, 2 })
            {
                yield return Record(Id(stand, 0, 1, (21, 22, 1), (23, 24, 10), (25, 26, 3), (31, 34, 1), (35, 38, 2), (39, 42, 1), (43, 46, 50), (47, 50, 60), (51, 54, 100), (59, 62, 1), (67, 72, "240601"), (73, 76, 17)));
                yield return Record(Id(stand, 1, 2, (20, 23, 1), (24, 26, 1), (33, 35, 40), (36, 38, 1), (51, 53, 2), (57, 59, 24), (60, 62, 1), (71, 75, 314), (107, 109, 4), (113, 115, 1), (116, 118, 1)));
                yield return Record(Id(stand, 1, 3, (20, 21, 1), (22, 23, 3), (24, 30, " 1 1200"), (31, 37, " 2 1180"), (38, 44, " 3 1150")));
                yield return Record(Id(stand, 1, 4, (20, 22, 1), (23, 25, 200), (26, 27, 1), (28, 28, 1), (29, 31, 180), (32, 34, 1), (35, 37, 38)));
                yield return Record(Id(stand, 1, 5, (20, 23, 1), (24, 26, 1)));
                yield return Record(Id(stand, 1, 6, (20, 21, 1), (22, 23, 1), (24, 28, " 2 30")));
                yield return Record(Id(stand, 1, 7, (20, 21, 1), (22, 23, 1), (24, 30, " 3 20  ")));
            }
        }
    }

    // The Inventory menu's jobs as a user runs them in the started program: a project made through
    // File › New, its forest database given a stand register of two stands ("1 1 1", "1 2 1").
    public class InventoryWindowTests : ProgramHarness
    {
        private DBInfo _db;

        public InventoryWindowTests()
        {
            NewProject("Inventory");
            _db = Projects.ActiveProject.GetItem<AnalysisArea>().ForestDb;
            addStands();
        }

        private void addStands()
        {
            using (var db = _db.CreateForestContext())
            {
                db.StandRegisters.Add(new StandRegisterEntity { StandRegisterId = 1, Description = "Register" });
                db.StandObjects.Add(new StandObjectEntity { StandObjectGuid = Guid.NewGuid(), StandRegisterId = 1, StandId = "1 1 1", TotalArea = 10, ProductiveArea = 9, CountyCode = 5 });
                db.StandObjects.Add(new StandObjectEntity { StandObjectGuid = Guid.NewGuid(), StandRegisterId = 1, StandId = "1 2 1", TotalArea = 20, ProductiveArea = 18, CountyCode = 5 });
                db.SaveChanges();
            }
        }

        // The project's forest database on the PostgreSQL server .ci/setup-postgres.sh starts, made as
        // the select-database dialog makes one (its default data copied in), with the two stands.
        private void onEngine(DbProvider provider)
        {
            if (provider == DbProvider.SQLite)
                return;
            _db = new DBInfo(DatabaseType.ForestDb, provider, DbConnectionStringBuilder.Postgres(
                Environment.GetEnvironmentVariable("PLANSTART_PG_HOST") ?? "127.0.0.1", $"planstart_inventory_{Guid.NewGuid():N}", 0, "planstart", "planstart"));
            Assert.True(Task.Run(() => DatabaseDataImporter.ImportData(_db, false)).Result.IsSuccess);
            Projects.ActiveProject.GetItem<AnalysisArea>().ForestDb = _db;
            addStands();
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_db.Provider != DbProvider.PostgreSQL)
                return;
            Npgsql.NpgsqlConnection.ClearAllPools();
            using (var server = new Npgsql.NpgsqlConnection(new Npgsql.NpgsqlConnectionStringBuilder(DbConnectionStringBuilder.Decrypted(_db.Provider, _db.ConnectionString)) { Database = "postgres" }.ConnectionString))
            {
                server.Open();
                new Npgsql.NpgsqlCommand($"DROP DATABASE IF EXISTS \"{DBFactory.GetDB(_db).DatabaseName}\"", server).ExecuteNonQuery();
            }
        }

        private static T Named<T>(Control parent, string name) where T : Control => Find<T>(parent).Single(c => c.Name == name);

        private static void Press(Control parent, string name) => Named<Button>(parent, name).PerformClick();

        // The wizard's Next or Finish button, pressed once the page is answered.
        private static void Next(Form wizard, string text = "Next >") =>
            Post(wizard, () => Find<Button>(wizard).Single(b => b.Text == text).PerformClick());

        /// <summary>
        /// Inventory › Sample design, New: the wizard's pages (name and stand register, domains,
        /// plots per stand, plot size, strata: one new stratum of all cells, two stands allocated
        /// and sampled), Finish saves the design, which the page lists with its sampled stands;
        /// Edit renames it through the same wizard; Save to file writes it as a .strat file;
        /// Delete removes it.
        /// </summary>
        [Fact]
        public void SampleDesign_NewEditSaveToFileAndDelete_FromItsPage()
        {
            Click(Menu("Inventory"), "_sampleDesignToolStripMenuItem");
            var page = Find<SampleDesignStartPageControl>(Form).Single();
            Step = DesignWizard("Design", newStratum: true);
            Press(page, "_newStratificationButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            var list = Find<SampleDesignListControl>(page).Single();
            Assert.Equal("Design", list.SelectedStratification.Description);
            Assert.Equal(2, list.SelectedStratification.GetSampledStands().Count);

            // Edit: the selected design renamed, its strata and samples kept.
            Step = DesignWizard("Design 2", newStratum: false);
            Press(page, "_editStratificationButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal("Design 2", list.SelectedStratification.Description);
            Assert.Equal(2, list.SelectedStratification.GetSampledStands().Count);

            // Save to file: the selected design as a .strat file, which reads back as that design.
            string strat = Path.Combine(Folder, "design.strat");
            Step = SaveAs(strat);
            Press(page, "_saveToFileButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal("Design 2", StratificationIOHandler.LoadStratificationFromFile(strat, _db).Description);

            // Delete, after its question: the design is gone.
            Step = () =>
            {
                if (MessageBox() == null)
                    return false;
                Reply("Yes");
                return true;
            };
            Press(page, "_deleteStratificationButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM Stratification"));
        }

        /// <summary>
        /// Inventory › Sample design on a saved, unlocked design: the page opens with it selected and
        /// offers its Edit and Delete.
        /// </summary>
        [Fact]
        public void SampleDesign_SavedDesignSelectedAndEditableWhenThePageOpens()
        {
            savedDesign();
            Click(Menu("Inventory"), "_sampleDesignToolStripMenuItem");
            var page = Find<SampleDesignStartPageControl>(Form).Single();
            Assert.NotNull(Find<SampleDesignListControl>(page).Single().SelectedStratification);
            Assert.True(Named<Button>(page, "_editStratificationButton").Enabled && Named<Button>(page, "_deleteStratificationButton").Enabled);
        }

        /// <summary>
        /// Inventory › Sample design, New, its middle pages answered: on Domains a domain of the
        /// stands over 10 ha (its condition built in the condition editor), on Plot distribution 4
        /// plots per stand, on Plot size trees' plots of 6 m and plants' of 5 m; on Strata each
        /// domain's cells in a new stratum, a stand drawn from each. The saved sampled stands hold
        /// their domain, plots and radii.
        /// </summary>
        [Fact]
        public void SampleDesign_DomainsPlotsPerStandAndPlotSize_FromItsWizard()
        {
            // The plots per stand table classes the stands by their age too.
            using (var db = _db.CreateForestContext())
            {
                db.StandObjects.ToList().ForEach(s => s.MeanAge = 60);
                db.SaveChanges();
            }
            Click(Menu("Inventory"), "_sampleDesignToolStripMenuItem");
            var page = Find<SampleDesignStartPageControl>(Form).Single();
            int answered = -1;
            ConditionEditorDialog answeredConditions = null;
            Step = () =>
            {
                var conditions = Open<ConditionEditorDialog>();
                if (conditions != null)
                {
                    if (conditions == answeredConditions)
                        return false;
                    answeredConditions = conditions;
                    Post(conditions, () =>
                    {
                        var boxes = Find<ComboBox>(conditions).ToList();
                        boxes[0].SelectedItem = boxes[0].Items.Cast<object>().First(i => i.ToString().Contains("Productive"));
                        boxes[1].SelectedItem = Teldevex.Heureka.DomainLayer.ForestDomainHandling.OperatorSimple.GreaterThan;
                        Find<TextBox>(conditions).Single().Text = "10";
                        Find<Button>(conditions).Single(b => b.Text == "And").PerformClick();
                        Find<Button>(conditions).Single(b => b.Text == "OK").PerformClick();
                    });
                    answered = -1;
                    return false;
                }
                var wizard = Open<SampleDesignWizard>();
                if (wizard == null || MessageBox() != null)
                    return false;
                var pages = Named<Crownwood.DotNetMagic.Controls.WizardControl>(wizard, "_wizardControl1");
                if (pages.SelectedIndex == answered)
                    return false;
                answered = pages.SelectedIndex;
                if (answered == 0)
                {
                    Named<TextBox>(wizard, "_descriptionTextBox").Text = "Domains";
                    Named<ComboBox>(wizard, "_standRegisterComboBox").SelectedIndex = 0;
                }
                else if (answered == 1 && Find<Crownwood.DotNetMagic.Controls.TreeControl>(wizard).Single().Nodes.Count < 2)
                {
                    Post(wizard, () => Press(wizard, "_addButton"));
                    return false;
                }
                else if (answered == 2)
                    Edit(Named<PlotDistributionControl>(wizard, "plotDistributionControl1"), "4");
                else if (answered == 3)
                {
                    Edit(Named<PlotSizeControl>(wizard, "plotSizeControl1"), "6");
                    Named<NumericUpDown>(wizard, "_plantPlotRadiusNumericUpDown").Value = 5;
                }
                else if (answered == 4)
                {
                    var domains = Named<ComboBox>(wizard, "_domainComboBox");
                    for (int i = 0; i < domains.Items.Count; i++)
                    {
                        domains.SelectedIndex = i;
                        Press(wizard, "_newStratumButton");
                        Named<DataGridView>(wizard, "_cellsDataGridView").SelectAll();
                        Press(wizard, "_assignCellsButton");
                    }
                    Named<NumericUpDown>(wizard, "_desiredTotalNumericUpDown").Value = 2;
                    Press(wizard, "_allocateButton");
                    Press(wizard, "_sampleStandsButton");
                    Next(wizard, "Finish");
                    return true;
                }
                Next(wizard);
                return false;
            };
            Press(page, "_newStratificationButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            var design = Teldevex.Heureka.BaseLayer.Services.Service<ISampleDesignService>.Get().GetStratification(Find<SampleDesignListControl>(page).Single().SelectedStratification.Guid);
            Assert.Equal(new[] { ("1 1 1", true), ("1 2 1", false) },
                design.GetSampledStands().Select(s => (s.Stand.StandId, s.Stratum.Domain.IsDefault)).OrderBy(s => s.StandId));
            Assert.All(design.GetSampledStands(), s => Assert.Equal((4, 6.0, 5.0), (s.PlotCount, s.TreePlotRadius, s.PlantPlotRadius)));
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        // Types this value into each cell of the control's matrix, as a user edits the grid.
        private static void Edit(Control matrix, string value)
        {
            var grid = Find<DataGridView>(matrix).Single();
            foreach (DataGridViewRow row in grid.Rows)
                foreach (DataGridViewCell cell in row.Cells)
                {
                    grid.CurrentCell = cell;
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = value;
                    grid.EndEdit();
                }
        }

        // Mono's save dialog: the editable combo box takes the file name, Save confirms it.
        private Func<bool> SaveAs(string file)
        {
            // Mono's save dialog opens on the desktop folder and refuses a save while it is missing.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            return () =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && Find<Button>(f).Any(b => b.Text.Replace("&", "") == "Save"));
                if (dialog == null)
                    return false;
                Find<ComboBox>(dialog).Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                Post(dialog, () => Find<Button>(dialog).Single(b => b.Text.Replace("&", "") == "Save").PerformClick());
                return true;
            };
        }

        // Answers the sample design wizard's pages: the name and the first stand register; on the
        // strata page a new design gets one new stratum of all cells, two stands allocated and
        // sampled; Finish.
        private Func<bool> DesignWizard(string name, bool newStratum)
        {
            int answered = -1;
            return () =>
            {
                var wizard = Open<SampleDesignWizard>();
                if (wizard == null || MessageBox() != null)
                    return false;
                var pages = Named<Crownwood.DotNetMagic.Controls.WizardControl>(wizard, "_wizardControl1");
                if (pages.SelectedIndex == answered)
                    return false;
                answered = pages.SelectedIndex;
                if (answered == 0)
                {
                    Named<TextBox>(wizard, "_descriptionTextBox").Text = name;
                    Named<ComboBox>(wizard, "_standRegisterComboBox").SelectedIndex = 0;
                }
                if (answered < 4)
                {
                    Next(wizard);
                    return false;
                }
                if (newStratum)
                {
                    Press(wizard, "_newStratumButton");
                    Named<DataGridView>(wizard, "_cellsDataGridView").SelectAll();
                    Press(wizard, "_assignCellsButton");
                    Named<NumericUpDown>(wizard, "_desiredTotalNumericUpDown").Value = 2;
                    Press(wizard, "_allocateButton");
                    Press(wizard, "_sampleStandsButton");
                }
                Next(wizard, "Finish");
                return true;
            };
        }

        // Answers the open dialog of this type once (each tick until it is gone: false).
        private Func<bool> Answer<T>(Action<T> answer) where T : Form
        {
            T answered = null;
            return () =>
            {
                var dialog = Open<T>();
                if (dialog != null && dialog != answered && MessageBox() == null)
                {
                    answered = dialog;
                    Post(dialog, () => answer(dialog));
                }
                return answered != null && dialog == null;
            };
        }

        // The program's or Mono's message box: its button of this text.
        private static void Reply(string button)
        {
            var box = MessageBox();
            if (box != null)
                Post(box, () => Find<Button>(box).First(b => b.Text.Replace("&", "") == button).PerformClick());
        }

        private Inventory Selected => Teldevex.Heureka.BaseLayer.Services.Service<IInventoryService>.Get().SelectedInventory;

        // A sample design saved as its wizard's Finish saves it: all cells of the default domain in
        // one stratum, both stands sampled.
        private Stratification savedDesign()
        {
            var design = Stratification.NewStratification(_db, "tester");
            design.Description = "Design";
            design.StandRegisterId = 1;
            var domain = design.DomainList.Single();
            var stratum = domain.NewStratum();
            foreach (Cell cell in domain.Table)
            {
                cell.Stratum = stratum;
                stratum.AddCell(cell);
            }
            design.DesiredTotalNoOfSamples = 2;
            design.AllocateNoOfSampleStandsPerStratum(Stratification.AllocationMode.Proportional);
            design.SampleStands();
            design.Save();
            return design;
        }

        /// <summary>
        /// Inventory › New inventory, on a saved sample design of two sampled stands: New
        /// inventory's wizard (name, the design), Set up plots from a plot file, Export for plot
        /// positioning to that file, Import field data (a file with a record of an unknown post type:
        /// the importer's error list names it and nothing is saved; then the two stands, its message
        /// answered), Edit field data, Delete after its question: each from its button on the page,
        /// on a SQLite and on a PostgreSQL forest database.
        /// </summary>
        [Theory]
        [InlineData(DbProvider.SQLite)]
        [InlineData(DbProvider.PostgreSQL)]
        public void Inventory_NewSetUpExportImportAndDelete_FromItsPage(DbProvider provider)
        {
            onEngine(provider);
            var design = savedDesign();

            Click(Menu("Inventory"), "newInventoryInventoryToolStripMenuItem");
            var page = Find<InventoryStartPageControl>(Form).Single();
            int answered = -1;
            Step = () =>
            {
                var wizard = Open<CreateInventoryWizard>();
                if (wizard == null || MessageBox() != null)
                    return false;
                var pages = Named<Crownwood.DotNetMagic.Controls.WizardControl>(wizard, "_wizardControl1");
                if (pages.SelectedIndex == answered)
                    return false;
                answered = pages.SelectedIndex;
                if (answered == 0)
                {
                    Named<TextBox>(wizard, "textBoxName").Text = "Inventory";
                    Next(wizard);
                    return false;
                }
                Named<RadioButton>(wizard, "_connectToSampleDesignRadio").Checked = true;
                var designs = Find<DataGridView>(wizard).Single();
                designs.Rows[0].Selected = true;
                Next(wizard, "Finish");
                return true;
            };
            Press(page, "_newInventoryButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            var list = Find<DataGridView>(Find<InventoryListControl>(page).Single()).Single();
            Assert.Equal(1, list.Rows.Count);
            list.Rows[0].Selected = true;
            Assert.Equal(("Inventory", InventoryState.UnderConstruction), (Selected.Description, Selected.State));

            // Set up plots from a plot file (stand, plot and its coordinates, comma decimals).
            string plots = Path.Combine(Folder, "plots.csv");
            File.WriteAllLines(plots, new[] { "1 1 1", "1 2 1" }.Select(stand => Selected.InventoryGuid + ";;;" + stand + ";1;1500000,5;6500000,5"));
            Step = Answer<ConfigureInventoryWizard>(wizard =>
            {
                Named<RadioButton>(wizard, "_fromFileradioButton").Checked = true;
                Named<TextBox>(wizard, "_plotFileTextBox").Text = plots;
                Find<Button>(wizard).Single(b => b.Text == "Finish").PerformClick();
            });
            Press(page, "_setupButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(InventoryState.ReadyForInventory, Selected.State);
            Assert.Equal(new[] { 1, 1 }, Selected.Stands.Select(s => s.Plots.Count));

            // Export for plot positioning offers the plot file the plots came from.
            Step = Answer<PlotExporterForm>(form => Press(form, "_exportButton"));
            Press(page, "_exportForPlotPositioningButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            var exported = File.ReadAllLines(plots);
            Assert.Equal("InventoryGuid;AreaLevel2;AreaLevel3;StandId;StratumNo;RepresentativeArea;PlotCount;", exported[0]);
            Assert.StartsWith(Selected.InventoryGuid + ";;;1 1 1;1;", exported[1]);

            string file = Path.Combine(Folder, "field.txt");
            // A record of an unknown post type: the importer's error list names it, nothing is saved.
            File.WriteAllLines(file, InventoryTests.FieldFile().Concat(new[] { InventoryTests.Record(InventoryTests.Id(2, 1, 9)) }));
            string shown = null;
            var import = Answer<ImportInventDataDialog>(dialog =>
            {
                Named<TextBox>(dialog, "_inventoryFileTextBox").Text = file;
                Press(dialog, "_okButton");
            });
            Step = () =>
            {
                var errors = Open<Teldevex.Heureka.BaseLayer.HeurekaForms.ImporterErrorDialog>();
                if (errors != null)
                {
                    shown = string.Join(" ", Find<TextBox>(errors).Select(t => t.Text));
                    Post(errors, errors.Close);
                    return false;
                }
                if (shown == null)
                    return import() && false;
                var dialog = Open<ImportInventDataDialog>();
                Post(dialog, () => Press(dialog, "_closeButton"));
                return true;
            };
            Press(page, "_importButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Contains("Unknown post type: 9", shown);
            Assert.Equal(InventoryState.ReadyForInventory, Selected.State);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM InvTreatmentUnit"));

            File.WriteAllLines(file, InventoryTests.FieldFile());
            import = Answer<ImportInventDataDialog>(dialog =>
            {
                Named<TextBox>(dialog, "_inventoryFileTextBox").Text = file;
                Press(dialog, "_okButton");
            });
            // Its message (the number of stands imported) is answered OK, and the dialog closed.
            Step = () =>
            {
                if (MessageBox() == null)
                    return import() && false;
                Reply("OK");
                var dialog = Open<ImportInventDataDialog>();
                Post(dialog, () => Press(dialog, "_closeButton"));
                return true;
            };
            Press(page, "_importButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(InventoryState.ReadyForCalibration, Selected.State);
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM InvTreatmentUnit"));
            Assert.Equal(6L, Count("SELECT COUNT(*) FROM InvTree"));

            // Edit field data: the first unit ticked as checked, a tree's diameter typed into the
            // grid of its Tree node, saved.
            Step = Answer<EditInventoryDataForm>(form =>
            {
                var tree = Named<TreeView>(form, "_dataTreeView");
                tree.Nodes[0].Checked = true;
                tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Text == "Tree");
                var grid = Named<DataGridView>(form, "_dataGridView");
                grid.CurrentCell = grid.Rows[0].Cells["Diameter"];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "333";
                Press(form, "_saveButton");
                Press(form, "_closeButton");
            });
            Press(page, "_editFieldDataButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM InvTreatmentUnit WHERE Checked = 1"));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM InvTree WHERE Diameter = 333"));

            Step = () =>
            {
                if (MessageBox() == null)
                    return false;
                Reply("Yes");
                return true;
            };
            Press(page, "_deleteButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(0L, Count("SELECT (SELECT COUNT(*) FROM Inventory) + (SELECT COUNT(*) FROM InvTreatmentUnit) + (SELECT COUNT(*) FROM InvTree)"));
        }

        /// <summary>
        /// Inventory › New inventory with no sample design (the wizard's other choice), Import field
        /// data: the dialog then asks for the RUTDR file too, whose departments give the units their
        /// representative areas; an InventConfig.txt beside the field file moves the units' area to
        /// other columns.
        /// </summary>
        [Fact]
        public void Inventory_NoSampleDesign_ImportFieldDataWithRutdrAndInventConfig_FromItsPage()
        {
            Click(Menu("Inventory"), "newInventoryInventoryToolStripMenuItem");
            var page = Find<InventoryStartPageControl>(Form).Single();
            Step = Answer<CreateInventoryWizard>(wizard =>
            {
                Named<TextBox>(wizard, "textBoxName").Text = "Unsampled";
                Find<Button>(wizard).Single(b => b.Text == "Next >").PerformClick();
                Find<Button>(wizard).Single(b => b.Text == "Finish").PerformClick();
            });
            Press(page, "_newInventoryButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Find<DataGridView>(Find<InventoryListControl>(page).Single()).Single().Rows[0].Selected = true;

            string file = Path.Combine(Folder, "field.txt"), rutdr = Path.Combine(Folder, "rutdr.txt");
            File.WriteAllLines(file, InventoryTests.FieldFile().Select(l => l.Substring(17, 2) == " 1" ? l.PadRight(89) + "  25" : l));
            File.WriteAllLines(Path.Combine(Folder, "InventConfig.txt"), new[] { "[InventTreatmentUnit]", "Area = 90-93" });
            File.WriteAllLines(rutdr, new[] { 1, 2 }.Select(stand => InventoryTests.Record((1, 6, 1), (7, 11, stand), (12, 12, 1), (20, 25, 100 * stand), (30, 31, 1))));
            var import = Answer<ImportInventDataDialog>(dialog =>
            {
                Named<TextBox>(dialog, "_inventoryFileTextBox").Text = file;
                Named<TextBox>(dialog, "_rutdrFileTextBox").Text = rutdr;
                Press(dialog, "_okButton");
            });
            Step = () =>
            {
                if (MessageBox() == null)
                    return import() && false;
                Reply("OK");
                var dialog = Open<ImportInventDataDialog>();
                Post(dialog, () => Press(dialog, "_closeButton"));
                return true;
            };
            Press(page, "_importButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(InventoryState.ReadyForCalibration, Selected.State);
            Assert.Equal(2L, Count("SELECT COUNT(DISTINCT RepresentativeArea) FROM InvTreatmentUnit WHERE Area = 2.5 AND RepresentativeArea IN (10, 20)"));
        }

        /// <summary>
        /// The Inventory page's last jobs on an inventory whose field data of two stands is in, the
        /// first stand checked: Export trees of the checked stand to a file, and Save as analysis
        /// area under a new top area (the unchecked stand's question and the import report
        /// answered); the initial state (Forest data) of the saved area is then generated from both
        /// units' trees. On a SQLite and on a PostgreSQL forest database.
        /// </summary>
        [Theory]
        [InlineData(DbProvider.SQLite)]
        [InlineData(DbProvider.PostgreSQL)]
        public void Inventory_ExportTreesAndSaveAsArea_FromItsPage(DbProvider provider)
        {
            onEngine(provider);
            var design = savedDesign();
            var inventory = Inventory.NewInventory(_db, "tester", "Inventory", design);
            inventory.Save();
            new PlotManager(inventory, PlotManager.PlotManagerAction.AutoGenerate, null).DoWork();
            string file = Path.Combine(Folder, "field.txt");
            File.WriteAllLines(file, InventoryTests.FieldFile());
            new InventDataImporter(_db).Import(file, null, inventory.InventoryGuid, inventory.Stands);
            // Ready to publish, as Correction factors leaves it (which stops here: Soderberg's form
            // height volume functions are absent).
            inventory.State = InventoryState.ReadyToPublish;
            inventory.Save();
            inventory.ResetInitializedStatus();
            inventory.TreatmentUnits.OrderBy(t => t.Description.Trim()).First().Checked = true;
            inventory.Save();

            // The legal minimum final felling ages are not among the program's files: the user's own stand in.
            Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(Projects.ActiveProject).GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentModelControlTable>().MinFinalFellingAges =
                new Teldevex.Heureka.DomainLayer.Forest.SpeciesIntCollection(70);
            Click(Menu("Inventory"), "newInventoryInventoryToolStripMenuItem");
            var page = Find<InventoryStartPageControl>(Form).Single();
            var list = Find<DataGridView>(Find<InventoryListControl>(page).Single()).Single();
            // The page's list shows the inventory's name and sample design.
            Assert.Equal(new object[] { "Inventory", "Design" }, list.Rows[0].Cells.Cast<DataGridViewCell>().Take(2).Select(c => c.FormattedValue));
            list.Rows[0].Selected = true;

            string trees = Path.Combine(Folder, "trees.csv");
            Step = SaveAs(trees);
            Press(page, "_exportTreeDataButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            var lines = File.ReadAllLines(trees);
            Assert.StartsWith("TreatmentUnitDescription;", lines[0]);
            Assert.True(lines.Length > 1);
            Assert.All(lines.Skip(1), l => Assert.StartsWith("1 1 1", l.TrimStart()));

            var save = Answer<SaveAnalysisAreaForm>(form =>
            {
                Named<CheckBox>(form, "_newRootAreaCheckBox").Checked = true;
                Named<TextBox>(form, "_nameOfRootAreaTextBox").Text = "Inventoried";
                Press(form, "_okButton");
            });
            string counted = null;
            Step = () =>
            {
                if (MessageBox() != null)
                    Reply("OK");
                var report = Open<InventoryImportReportDialog>();
                if (report != null)
                {
                    counted = Named<TextBox>(report, "itemCountTextBox").Text;
                    Post(report, report.Close);
                }
                return save();
            };
            Press(page, "_saveAsAnalysisAreaButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            // The import report counts what was written: both units, their plots and the stems' trees.
            Assert.StartsWith("TreatmentUnits: 2\nReferenceUnits: 2\nTrees: 6\n", counted.Replace("\r", ""));
            Assert.Equal(InventoryState.Published, Selected.State);
            // A forest job on the saved area: its initial state (the forest data overview's) is
            // generated from both units' trees, each stocked.
            var analysis = Projects.ActiveProject.GetItem<AnalysisArea>();
            var areas = analysis.GetRootAreas().Where(a => a.Description == "Inventoried").ToList();
            analysis.AddAreas(areas);
            areas.ForEach(a => a.SelectAllTreatmentUnits());
            var state = Teldevex.Heureka.BaseLayer.Services.Service<Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling.InitialStateManager>.Get();
            state.SetProject(Projects.ActiveProject);
            new Teldevex.Heureka.DomainLayer.ResultHandling.UI.GenerateInitialStateCommand(state, null, false, false).Do();
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            using (var db = _db.CreateForestContext())
            {
                var units = db.TreatmentUnits.Include(t => t.InitialState_ForestData).ToList();
                Assert.Equal(new[] { "1 1 1", "1 2 1" }, units.Select(t => t.Description.Trim()).OrderBy(d => d));
                Assert.All(units, t => Assert.True(t.InitialState_ForestData.Volume > 0));
            }
        }

        /// <summary>
        /// Inventory › Set up plots, generated, on a new inventory; its field data of two stands in,
        /// Correction factors: the sample tree calibration's wizard runs the calibration on Next, which stops at the sample
        /// trees' volume with the model error naming Söderberg's form height volume functions (not
        /// among the program's files); the inventory stays ready for calibration.
        /// </summary>
        [Fact]
        public void Inventory_SetUpPlotsGenerated_CorrectionFactorsStopAtTheMissingVolumeFunctions_FromItsPage()
        {
            Inventory.NewInventory(_db, "tester", "Inventory", savedDesign()).Save();
            Click(Menu("Inventory"), "newInventoryInventoryToolStripMenuItem");
            var page = Find<InventoryStartPageControl>(Form).Single();
            Find<DataGridView>(Find<InventoryListControl>(page).Single()).Single().Rows[0].Selected = true;
            // Set up plots, generated as the sample design gives them (the wizard's default; the
            // design's default table gives each stand 10).
            Step = Answer<ConfigureInventoryWizard>(wizard => Find<Button>(wizard).Single(b => b.Text == "Finish").PerformClick());
            Press(page, "_setupButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(new[] { 10, 10 }, Selected.Stands.Select(s => s.Plots.Count));
            string file = Path.Combine(Folder, "field.txt");
            File.WriteAllLines(file, InventoryTests.FieldFile());
            new InventDataImporter(_db).Import(file, null, Selected.InventoryGuid, Selected.Stands);
            Selected.State = InventoryState.ReadyForCalibration;
            Selected.Save();

            string text = null;
            bool next = false;
            Step = () =>
            {
                var wizard = Open<CalculateCorrectionFactorsDialog>();
                var box = MessageBox();
                if (box != null)
                {
                    text = string.Join(" ", box.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box)));
                    Post(box, () => box.Close());
                }
                else if (wizard != null && !next)
                {
                    next = true;
                    Next(wizard);
                }
                else if (wizard != null && text != null)
                {
                    Post(wizard, () => Find<Button>(wizard).Single(b => b.Text == "Cancel").PerformClick());
                    return true;
                }
                return false;
            };
            Press(page, "_calculateCorrectionFactorsButton");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Contains("Söderberg's form height volume functions are not available", text);
            Assert.Equal(InventoryState.ReadyForCalibration, Selected.State);
        }

        /// <summary>
        /// Inventory › New inventory's page with two inventories, the second row selected: a change
        /// to the first row's inventory redraws the list, and the second row stays selected.
        /// </summary>
        [Fact]
        public void Inventory_AChangeToAnotherInventoryKeepsTheSelectedOne_FromItsPage()
        {
            Inventory.NewInventory(_db, "tester", "One", null).Save();
            Inventory.NewInventory(_db, "tester", "Two", null).Save();
            Click(Menu("Inventory"), "newInventoryInventoryToolStripMenuItem");
            var list = Find<DataGridView>(Find<InventoryListControl>(Find<InventoryStartPageControl>(Form).Single()).Single()).Single();
            list.Rows[1].Selected = true;
            var selected = Selected;
            ((Inventory)list.Rows[0].DataBoundItem).Description = "Renamed";
            Assert.Same(selected, Selected);
            Assert.True(list.Rows[1].Selected);
        }

        private long Count(string sql)
        {
            using (var db = DBFactory.GetDB(_db))
            {
                db.Open();
                return Convert.ToInt64(db.BuildDbCommand(sql).ExecuteScalar());
            }
        }
    }
}

namespace PlanStart.Tests
{
    // Calculate correction factors (ExtendedMainForm's menu): the dialog it opens, on the analysis
    // area's forest database and root areas, for stands simulated from a stand register.
    public class CorrectionFactorWindowTests : ProgramHarness
    {
        /// <summary>
        /// A stand of measured heights simulated into a treatment unit with its trees (External data ›
        /// Simulate tree list), beside a unit of a plot registered as tree data (no stand object);
        /// Calculate replaces the stand's old factor by the ones its heights give, passes the
        /// registered unit by, and says so.
        /// </summary>
        [Fact]
        public void RecalculateCorrectionFactors_ReplacesTheUnitsFactors()
        {
            NewProject("factors");
            var area = Projects.ActiveProject.GetItem<AnalysisArea>();
            var register = new StandRegisterEntity { Description = "Register", CreatedDate = DateTime.Now };
            register.StandObjects.Add(new StandObjectEntity
            {
                StandObjectGuid = Guid.NewGuid(), CreateDate = DateTime.Now, StandId = "1", TotalArea = 2, ProductiveArea = 2, MeanAge = 60, SIS = 24, SiteIndexSpecies = 1,
                BasalArea = 24, Stems = 800, MeanHeightTotal = 20, MeanDiameterTotal = 22, Proportion_Pine = 0.6f, Proportion_Spruce = 0.4f, MeanHeight_Pine = 25,
                MeanHeight_Spruce = 15, MeanDiameter_Pine = 23, MeanDiameter_Spruce = 21, CountyCode = 5, CoordEast = 600000, CoordNorth = 6600000, Latitude = 59.5f,
                Altitude = 100, EvenAgedCode = 1, Date = DateOnly.FromDateTime(new DateTime(2019, 6, 1)),
            });
            using (var db = area.ForestDb.CreateForestContext())
            {
                db.StandRegisters.Add(register);
                db.SaveChanges();
            }
            bool pressed = false;
            Step = () =>
            {
                var box = MessageBox();
                var simulate = Open<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.SimulateTreeDialog>();
                if (box != null)
                    Post(box, () => Find<Button>(box).First().PerformClick());
                else if (simulate != null && !pressed)
                {
                    pressed = true;
                    Post(simulate, () => Find<Button>(simulate).Single(b => b.Name == "_okButton").PerformClick());
                }
                return pressed && simulate == null;
            };
            Click(Menu("External data"), "_simulateTreelistToolStripMenuItem");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Guid unit;
            using (var db = area.ForestDb.CreateForestContext())
            {
                unit = db.TreatmentUnits.Single().TreatmentUnitGuid;
                db.CorrectionFactors.RemoveRange(db.CorrectionFactors);
                db.CorrectionFactors.Add(new CorrectionFactorEntity { TreatmentUnitGuid = unit, CorrectionType = 1, SpeciesGroup = 1, SpeciesCode = 1, CorrectionFactor = 9.5 });
                // A plot of two trees under a unit of an area node of its own, as Register tree data writes them.
                var registered = new AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Registered", ImportSource = (int)Teldevex.Heureka.DomainLayer.Import.ImportSourceType.Manual, IsRoot = true, CreatedDate = DateTime.Now };
                registered.TreatmentUnits.Add(new TreatmentUnitEntity { TreatmentUnitGuid = Guid.NewGuid(), Description = "Unit 1", Area = 1, AreaFactor = 1, CreatedDate = DateTime.Now });
                var plot = new ReferenceUnitEntity { ReferenceUnitGuid = Guid.NewGuid(), PlotArea = 100, Latitude = 60, Altitude = 150, SiteIndex = 24, PlotTypeCode = 1, CreatedDate = DateTime.Now };
                plot.Trees.Add(new TreeEntity { TreeGuid = Guid.NewGuid(), OriginalId = 1, SpeciesCode = 21, TreeOrigin = 1, Diameter = 250, Height = 20, Stems = 1, Age = 60 });
                plot.Trees.Add(new TreeEntity { TreeGuid = Guid.NewGuid(), OriginalId = 2, SpeciesCode = 11, TreeOrigin = 1, Diameter = 180, Height = 16, Stems = 1, Age = 55 });
                db.Areas.Add(registered);
                db.ReferenceUnits.Add(plot);
                db.Cells.Add(new CellEntity { CellGuid = Guid.NewGuid(), TreatmentUnitGuid = registered.TreatmentUnits.Single().TreatmentUnitGuid, ReferenceUnitGuid = plot.ReferenceUnitGuid, Description = "Plot 1" });
                db.SaveChanges();
            }

            // The legal minimum final felling ages are not among the program's files: the user's own stand in.
            Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(Projects.ActiveProject).GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentModelControlTable>().MinFinalFellingAges =
                new Teldevex.Heureka.DomainLayer.Forest.SpeciesIntCollection(70);
            var dialog = new Teldevex.Heureka.DomainLayer.CommonForestModels.UI.RecalculateCorrectionFactorDialog(area.ForestDb, area.GetForestManager().GetRootAreas());
            dialog.Show();
            string text = null;
            Step = () =>
            {
                var box = MessageBox();
                if (box == null)
                    return false;
                text = string.Join(" ", box.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box)));
                Post(box, () => box.Close());
                return true;
            };
            Find<Button>(dialog).Single(b => b.Name == "_calculateButton").PerformClick();
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (text == null && watch.Elapsed.TotalSeconds < 60)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            dialog.Close();
            Assert.Contains("The correction factors were recalculated.", text);
            using (var db = area.ForestDb.CreateForestContext())
            {
                var factors = db.CorrectionFactors.Where(f => f.TreatmentUnitGuid == unit && f.CorrectionType == 1).ToList();
                Assert.DoesNotContain(factors, f => f.CorrectionFactor == 9.5);
                Assert.Contains(factors, f => f.CorrectionFactor > 1);
                Assert.Contains(factors, f => f.CorrectionFactor < 1);
                Assert.Empty(db.CorrectionFactors.Where(f => f.TreatmentUnitGuid != unit));
            }
        }
    }
}
