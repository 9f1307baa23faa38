/*
 * Exercises the results side of the program: report folders, the result database check, price
 * lists, diagrams, report columns, condition expressions, simulations, and the pages that show
 * their results. ResultsTests builds each class directly and checks it alone. ResultsJobTests
 * builds on ProgramHarness. Its simulate helper makes a new project, imports two stands through
 * the tree list dialog and runs a three-period simulation into the project's SQLite result
 * database. Most of its tests then drive a page or dialog in the main window and compare what it
 * shows with rows read from that database. Dialogs and message boxes are answered through the
 * harness's Step callback: it returns false while the awaited window is not open, and true once it
 * has posted its answer.
 */
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;
using Xunit;

namespace PlanStart.Tests
{
    // The results part (the domain layer's ResultHandling, ReportHandling, Diagram, ValueModel): each job through
    // the classes its dialog or page runs.
    public class ResultsTests
    {
        // A report as the report folder stores it; the real ReportDefinition comes in with the
        // period aggregates it holds.
        [Serializable]
        private class Report : IReportDefinition, ICloneable
        {
            /// <summary>
            /// The properties the report folder reads and writes; Path is filled in by the folder,
            /// which is why the tests compare it with the folder directory joined with Name.
            /// </summary>
            public string Name { get; set; }
            public string Description { get; set; }
            public string Header { get; set; }
            public string Path { get; set; }
            /// <summary>
            /// A shallow copy; every member is a string, so the copy and the original share nothing
            /// that can be changed in place.
            /// </summary>
            public object Clone() => MemberwiseClone();
        }

        /// <summary>
        /// Follows one report file through a save, a read from disk, two copies, a delete and a
        /// second delete of the same definition.
        /// </summary>
        [Fact]
        public void ReportFolderSavesReadsCopiesAndDeletesReportFiles()
        {
            // A fresh folder under the temp path for each run, so report files from earlier runs
            // cannot appear in ReportDefinitions; the N format writes the GUID as 32 hex digits
            // without hyphens.
            string directory = Path.Combine(Path.GetTempPath(), $"planstart-reports-{Guid.NewGuid():N}");
            // The folder that adds the definition and then saves it; the checks that follow go
            // through other ReportFolder objects built over the same directory.
            var folder = ReportFolder.CreateEmpty(directory, null);
            var volume = new Report { Name = "Volume", Description = "Standing volume", Header = "Volume per period" };
            folder.Add(volume);
            folder.Save(volume);

            // A second folder object over the same directory, with no subfolders, can only see
            // what Save actually wrote to disk.
            var reread = new ReportFolder(new DirectoryInfo(directory), new ReportFolder[0]);
            var stored = reread.ReportDefinitions.Single();
            // The tuple checks three values in one assertion: the stored Path is the directory
            // joined with Name, so the file is named after Name and not after Header.
            Assert.Equal(("Volume", "Volume per period", Path.Combine(directory, "Volume")), (stored.Name, stored.Header, stored.Path));

            // Copies the stored report under a new name, then a second time under the same name
            // with a different description.
            reread.Copy(stored, "Growth", "Copy");
            // After both copies the directory still holds just two names, and the in-memory list
            // keeps the first copy's description "Copy", so the second copy leaves the existing
            // one in place.
            reread.Copy(stored, "Growth", "Second copy");
            Assert.Equal(new[] { "Growth", "Volume" }, new ReportFolder(new DirectoryInfo(directory), new ReportFolder[0]).ReportDefinitions.Select(r => r.Name).OrderBy(n => n));
            Assert.Equal("Copy", reread.ReportDefinitions.Single(r => r.Name == "Growth").Description);

            // Deleting removes the file: a folder read fresh from disk lists only the copy.
            reread.Delete(stored);
            Assert.Equal(new[] { "Growth" }, new ReportFolder(new DirectoryInfo(directory), new ReportFolder[0]).ReportDefinitions.Select(r => r.Name));
            // A definition the folder no longer holds cannot be deleted a second time; the call
            // throws ArgumentException.
            Assert.Throws<ArgumentException>(() => reread.Delete(stored));
        }

        /// <summary>
        /// Moves a subfolder that holds a saved report into a sibling subfolder and checks both the
        /// files on disk and the report object the test still holds.
        /// </summary>
        [Fact]
        public void MovingAReportFolderKeepsItsReportFilesAndPointsThemIntoTheMovedFolder()
        {
            string directory = Path.Combine(Path.GetTempPath(), $"planstart-reports-{Guid.NewGuid():N}");
            // The directory is created before the empty folder is made over it.
            Directory.CreateDirectory(directory);
            var root = ReportFolder.CreateEmpty(directory, null);
            // Two sibling subfolders under the root; the report is saved into Growth, which is
            // then moved into Archive.
            root.CreateSubFolder("Growth");
            root.CreateSubFolder("Archive");
            var growth = root.SubFolders.Single(f => f.Name == "Growth");
            var volume = new Report { Name = "Volume", Description = "Standing volume", Header = "Volume per period" };
            growth.Add(volume);
            growth.Save(volume);

            // After the move, Growth's directory should sit at root/Archive/Growth.
            growth.Move(root.SubFolders.Single(f => f.Name == "Archive"));

            string moved = Path.Combine(directory, "Archive", "Growth");
            // A folder read fresh from the moved directory still finds the report file.
            Assert.Equal(new[] { "Volume" }, new ReportFolder(new DirectoryInfo(moved), new ReportFolder[0]).ReportDefinitions.Select(r => r.Name));
            // The same report object the test holds now has a Path inside the moved folder, so the
            // move updated the definitions it owns as well as the files.
            Assert.Equal(Path.Combine(moved, "Volume"), volume.Path);
        }

        [Fact]
        public void TheResultServiceChecksASqliteResultDatabaseTableByTableAndNamesAMissingOne()
        {
            // As the new project page hands the project its result database: the service checks the tables it was told.
            var info = new DBInfo(DatabaseType.ResultDb, DbProvider.SQLite,
                DbConnectionStringBuilder.Sqlite(Path.Combine(Path.GetTempPath(), $"planstart-result-{Guid.NewGuid():N}.db")));
            // The table name of the first entity type in the result model; it names a table that
            // CreateDatabase has just made, so the first check must pass.
            string held;
            using (var context = info.CreateResultContext())
            {
                // Creates the tables in the SQLite file before the service checks it.
                context.CreateDatabase();
                held = context.Model.GetEntityTypes().First().GetTableName();
            }
            var service = new ResultService();
            // The service is told to require a table that exists, so InitializeDatabase returns
            // without throwing.
            service.AddRequiredResultsTables(new[] { new DataTable(held) });
            service.InitializeDatabase(info);
            // A second requirement names a table the database lacks; the next InitializeDatabase
            // call throws the database error exception, and its message names that table.
            service.AddRequiredResultsTables(new[] { new DataTable("NoSuchResultTable") });
            var e = Assert.Throws<HeurekaDBErrorException>(() => service.InitializeDatabase(info));
            Assert.Contains("NoSuchResultTable", e.Message);
        }
        [Fact]
        public void TheWizardsPriceListPageRefusesAnInvalidListAndASavedListBucksAsBefore()
        {
            // The new project wizard's price list page on a new project: Add, the user's prices,
            // then Save, which the wizard's Next calls.
            var project = new Project(null);
            // The page edits the project's price lists; AddPricelist returns the new list, which
            // the test fills in as a user would.
            var page = new ProjectPricelistsEditorControl(project);
            Pricelist list = page.AddPricelist();
            list.Name = "Mill";
            // Fills pine log prices for the even diameters 14 to 40, fourteen classes in all; at d
            // = 20 the butt, middle and top log prices are 600, 550 and 500.
            for (int d = 14; d <= 40; d += 2)
            {
                var pine = list.Timber[SpeciesGroupCode.Pine][d];
                (pine.ButtLogPrice, pine.MiddleLogPrice, pine.TopLogPrice) = (400 + 10 * d, 350 + 10 * d, 300 + 10 * d);
            }
            (list.Pulp.Pine, list.Pulp.Spruce) = (250, -1);
            // Save returns false and puts a message in the out parameter; the message names the
            // list ("Mill:") and then the fault.
            Assert.False(page.Save(out string message));
            Assert.Contains("Mill:", message);
            Assert.Contains("Negative pulpwood price", message);

            // With the price made valid, Save succeeds, leaves the message null, and the project
            // holds this very list object, not a copy of it.
            list.Pulp.Spruce = 270;
            Assert.True(page.Save(out message));
            Assert.Null(message);
            Assert.Same(list, project.GetItems(typeof(Pricelist)).Single());

            // Validating calculates the bucking table: a larger pine is worth more per m3; a saved list reads back the same.
            new ValidatePricelistCommand(list).Do();
            Assert.True(list.IsPricelistCalculated());
            var region = Teldevex.Heureka.DomainLayer.ProductionModel.TaperEdgrenNylinder.EdgrenNylinderRegion.South;
            // The same species and region, first with the smaller pair of size arguments and then
            // with the larger pair; both values are per cubic metre.
            double small = list.GetBuckingResult(SpeciesGroupCode.Pine, region, 20, 18).ValuePerM3Fub;
            double large = list.GetBuckingResult(SpeciesGroupCode.Pine, region, 36, 26).ValuePerM3Fub;
            // Both values go into the failure message, so a failing run shows them.
            Assert.True(large > small && small > 0, $"{small} {large}");
            string file = Path.Combine(Path.GetTempPath(), $"planstart-{Guid.NewGuid():N}.Pricelist");
            // A save to a file and a load back must keep the name and give the same bucking value
            // for the larger pair of arguments.
            list.Save(file);
            Pricelist read = Pricelist.Load(file);
            Assert.Equal(("Mill", large), (read.Name, read.GetBuckingResult(SpeciesGroupCode.Pine, region, 36, 26).ValuePerM3Fub));
            // A file holding a type outside the program's (a DataTable) is refused.
            using (var stream = File.Create(file))
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, new System.Data.DataTable("Prices"));
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => Pricelist.Load(file));
            // Changing one log price after validation clears the calculated state, so the bucking
            // table has to be validated again before it is used.
            list.Timber[SpeciesGroupCode.Pine][36].ButtLogPrice = 900;
            Assert.False(list.IsPricelistCalculated());
        }

        [Fact]
        public void ADiagramOffersNoExcelExportWhereExcelIsNotInstalled()
        {
            // Mono has no COM activation: the diagram page hides its Excel item, as on a machine without Excel.
            using (var diagram = new Teldevex.Heureka.DomainLayer.Diagram.UI.DiagramControl())
            {
                // The menu item is a private field, so reflection reads it. Available is checked
                // rather than Visible because a control that is never shown reports Visible as
                // false anyway, while Available keeps the item's own setting.
                var item = (System.Windows.Forms.ToolStripMenuItem)typeof(Teldevex.Heureka.DomainLayer.Diagram.UI.DiagramControl)
                    .GetField("openInExcelToolStripMenuItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(diagram);
                Assert.False(item.Available);
            }
        }

        [Fact]
        public void AnAreaSumColumnKeepsTheProductiveAreaChoiceMadeInTheColumnEditor()
        {
            // The column editor of the report builder: an area sum over all of the area, not only the productive area.
            using (var editor = new Teldevex.Heureka.DomainLayer.ResultHandling.UI.PeriodAggregateControl())
            {
                // Flattens the editor's control tree depth first: each child, then that child's
                // descendants, so controls nested inside panels are found by name.
                System.Collections.Generic.IEnumerable<System.Windows.Forms.Control> all(System.Windows.Forms.Control c) => c.Controls.Cast<System.Windows.Forms.Control>().SelectMany(k => new[] { k }.Concat(all(k)));
                // Choosing the area sum aggregate in the editor's combo box, then clearing the
                // productive area box, as a user does in that order.
                all(editor).OfType<Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox>().Single(c => c.Name == "_aggregateComboBox").SelectedValue = AggregateType.AreaSum;
                all(editor).OfType<System.Windows.Forms.CheckBox>().Single(c => c.Name == "_onlyProductiveAreaCheckBox").Checked = false;
                // IsType both checks the editor's result and returns it cast, so its
                // IncludeOnlyProductiveArea can be read.
                var aggregate = Assert.IsType<AreaPeriodAggregate>(editor.PeriodAggregate);
                Assert.False(aggregate.IncludeOnlyProductiveArea);
            }
        }

        [Fact]
        public void AConditionsExpressionIsPrintedWithTheBracketsOfItsDivisor()
        {
            // The condition dialog shows the left-hand side as this text and parses the text again
            // when the condition is made, so the brackets must stay.
            var format = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
            // Without the brackets each text would give a different value: 8 / (4 / 2) is 4 while
            // 8 / 4 / 2 is 1, and 8 / (4 * 2) is 1 while 8 / 4 * 2 is 4.
            foreach (var text in new[] { "8 / (4 / 2)", "8 / (4 * 2)" })
            {
                var tree = Teldevex.Heureka.BaseLayer.Script.Parser.Parse(Teldevex.Heureka.BaseLayer.Script.Lexer.Tokenize(text, format));
                // Build returns a format string with placeholders and the placeholder values;
                // filling them back in with string.Format must reproduce the input exactly, spaces
                // and brackets included.
                string expression = PortableExpressionBuilder.Build(tree, null, out var placeholders, format);
                Assert.Equal(text, string.Format(format, expression, placeholders.ToArray()));
            }
        }

        [Fact]
        public void AConditionOnANameKeepsTheRowsWhoseNameIsListedAndOrdersNoNames()
        {
            // As the condition evaluator compares a row's value with the condition's values.
            var names = new object[] { "Pine", "Spruce" };
            // With In, a value counts only when it is one of the listed values: Spruce is in the
            // list, Birch is not.
            Assert.True(Teldevex.Heureka.DomainLayer.ResultHandling.ConditionEvaluation.DynamicComparator.Evaluate("Spruce", names, OperatorType.In));
            Assert.False(Teldevex.Heureka.DomainLayer.ResultHandling.ConditionEvaluation.DynamicComparator.Evaluate("Birch", names, OperatorType.In));
            // GreaterThan between two names is false even for the same name, so names are given no
            // order.
            Assert.False(Teldevex.Heureka.DomainLayer.ResultHandling.ConditionEvaluation.DynamicComparator.Evaluate("Pine", new object[] { "Pine" }, OperatorType.GreaterThan));
        }
    }

    // The results part's jobs as a user runs them from the started program: a new project's pages,
    // dialogs and property editors in the main window.
    public class ResultsJobTests : ProgramHarness
    {
        // A File › New project whose two stands come from the tree list import (External data ›
        // Tree list), simulated over three periods under continuous management with the forest
        // data the result type dialog selects: volume and stems before each period's treatment.
        private Simulation simulate(out Project project, out ResultConfiguration configuration)
        {
            // The harness's NewProject; the tests below read and write the project's forest and
            // result databases.
            project = NewProject("Simulated");
            var analysis = project.GetItem<Teldevex.Heureka.DomainLayer.Forest.AnalysisArea>();
            using (var db = analysis.ForestDb.CreateForestContext())
            {
                // Exactly one root area in the forest database, so GetRootAreas().Single() after
                // the import finds it.
                db.Areas.Add(new Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Estate", IsRoot = true, CreatedDate = DateTime.Now });
                db.SaveChanges();
            }
            // Writes the lines to a file in the harness folder and returns its path for the import
            // dialog.
            string file(string name, IEnumerable<string> lines) { var path = Path.Combine(Folder, name); File.WriteAllLines(path, lines); return path; }
            // Two stands of one plot each, S1 and S2, with different Area and SiteIndex values;
            // the columns are separated by semicolons.
            var plots = file("plots.txt", new[] { "StandId;PlotId;Area;SiteIndex;East;North;CountryCode;Latitude;Altitude", "S1;1;100;24;600000;6700000;12;60.4;100", "S2;1;150;20;601000;6701000;12;60.4;100" });
            // Twenty-six trees, thirteen per stand: i / 13 picks the stand, the species alternates
            // between 11 and 21, and i % 13 sets diameters from 12 to 36. For example, i = 14
            // gives S2, species 11, diameter 14.
            var trees = file("trees.txt", new[] { "StandId;PlotId;TreeId;Species;Diameter;Stems;Age;TreeType" }
                .Concat(Enumerable.Range(0, 26).Select(i => $"S{1 + i / 13};1;{i};{11 + 10 * (i % 2)};{12 + 2 * (i % 13)};1;30;0")));
            // Waits until the import dialog is open, then posts the choices to it so they run on
            // the dialog's own thread.
            Step = () =>
            {
                var dialog = Open<Teldevex.Heureka.DomainLayer.Import.TreeList.UI.TreeListImporterDialog>();
                if (dialog == null)
                    return false;
                Post(dialog, () =>
                {
                    // Selects the first node of the dialog's tree before the file boxes are
                    // filled.
                    Find<System.Windows.Forms.TreeView>(dialog).Single().SelectedNode = Find<System.Windows.Forms.TreeView>(dialog).Single().Nodes[0];
                    // The first text box takes the plot file and the second the tree file, in the
                    // order the dialog lists them.
                    Find<System.Windows.Forms.TextBox>(dialog).ElementAt(0).Text = plots;
                    Find<System.Windows.Forms.TextBox>(dialog).ElementAt(1).Text = trees;
                    Find<System.Windows.Forms.Button>(dialog).Single(b => b.Text == "OK").PerformClick();
                });
                return true;
            };
            // Opening the tree list import from the External data menu; the Step above answers the
            // dialog it shows.
            Click(Menu("External data"), "_treeListToolStripMenuItem");
            // The imported stands belong to the single root area, which is added to the analysis
            // area with all its treatment units selected.
            var area = analysis.GetRootAreas().Single();
            analysis.Areas.Add(area);
            area.SelectAllTreatmentUnits();
            // Continuous management is set on the project's default control category, which the
            // simulation reads.
            var category = ControlCategory.GetDefault(project);
            category.GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TpgControlTable>().ManagementSystem = Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentManagement.Continuous;
            // The legal minimum final felling ages are not among the program's files: the user's own.
            category.GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentModelControlTable>().MinFinalFellingAges = new Teldevex.Heureka.DomainLayer.Forest.SpeciesIntCollection(70);
            // Three periods; the tests below expect three stored values per program and read three
            // period columns.
            analysis.PlanningHorizon = 3;
            // The result variables the simulation stores: volume and number of stems before each
            // period's treatment, and the total cut volume of each treatment.
            var forestData = typeof(Teldevex.Heureka.DomainLayer.Forest.ForestData);
            configuration = ResultConfiguration.GetResultConfiguration(project);
            var creator = new Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling.SimulationCreatorWorker(configuration.SimulationManager, SimulationType.Strategic,
                new Dictionary<Type, IList<ResultProperty>> { { forestData, new List<ResultProperty> {
                    new ResultProperty(forestData.GetProperty("Volume"), TreatmentUnitResultType.Before),
                    new ResultProperty(forestData.GetProperty("NoOfStems"), TreatmentUnitResultType.Before) } },
                  { typeof(Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentData), new List<ResultProperty> {
                    new ResultProperty(typeof(Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentData).GetProperty("VolumeCutTotal"), TreatmentUnitResultType.Treatment) } } }, "Simulated");
            // DoWork creates the simulation object; the treatment programs are generated and
            // stored only by the progress dialog that follows.
            creator.DoWork();
            // In the progress dialog's worker, as the program runs it: the parallel units write to the
            // output window, which waits for the window's thread.
            using (var progress = new Teldevex.Heureka.BaseLayer.HeurekaForms.ProgressForm(new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TreatmentProgramManager(project, analysis, creator.Simulation)))
                Assert.True(progress.ShowDialog(Form) == System.Windows.Forms.DialogResult.OK, progress.Error?.ToString());
            // Errors holds what the harness collected during the run; any entry fails the setup
            // before a test relies on its results.
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            return creator.Simulation;
        }

        [Fact]
        public void TheResultVariablesOfferedAreTheProgramsWhateverItsEntryAssembly()
        {
            // Under the test runner, as under ExtendedStart or the Results example, the entry assembly is not the program's.
            var variables = new Teldevex.Heureka.DomainLayer.Forest.ResultCollection();
            // Populate fills Types from the result variable types it finds, and ForestData must be
            // among them even though the test runner's entry assembly is not the program's.
            variables.Populate();
            Assert.Contains(typeof(ForestData), variables.Types.Keys);
        }

        // Ticks the variable in a dialog's tree of result variables, as the user does.
        private static void tick(System.Windows.Forms.Form dialog, Type type, string name)
        {
            // Flattens the node tree depth first, each node followed by all its descendants.
            IEnumerable<Crownwood.DotNetMagic.Controls.Node> nodes(Crownwood.DotNetMagic.Controls.NodeCollection list) =>
                list.Cast<Crownwood.DotNetMagic.Controls.Node>().SelectMany(n => new[] { n }.Concat(nodes(n.Nodes)));
            // DeclaringType keeps apart properties of the same name on different result types; the
            // first matching node is checked.
            nodes(Find<Crownwood.DotNetMagic.Controls.TreeControl>(dialog).Single().Nodes).First(n => n.Tag is System.Reflection.PropertyInfo p && p.Name == name && p.DeclaringType == type).Checked = true;
        }

        [Fact]
        public void ASimulationSavesEachPeriodsForestDataInTheResultDatabase()
        {
            simulate(out _, out var configuration);
            using (var db = configuration.TargetDb.CreateResultContext())
            {
                // ToList brings the rows into memory before grouping; each group of treatment unit
                // and alternative number is one treatment program with its rows for each period.
                var programs = db.Results.Include(r => r.ResultForestData).ToList().GroupBy(r => (r.TreatmentUnitGuid, r.AlternativeNo)).ToList();
                Assert.NotEmpty(programs);
                // Each program holds a volume and stems per period, and they move from period to period.
                Assert.All(programs, p => Assert.All(p, r => Assert.True(r.ResultForestData.VolumeBefore > 0 && r.ResultForestData.NoOfStemsBefore > 0)));
                // Three distinct volumes per program means one per period over the three-period
                // horizon, and no period repeats another's value.
                Assert.All(programs, p => Assert.Equal(3, p.Select(r => r.ResultForestData.VolumeBefore).Distinct().Count()));
            }
        }

        // A habitat result type, as a habitat model names its variables' class.
        private class HabitatData { public double Lichen { get; set; } }

        [Fact]
        public void AReaderKeepsThePeriodAndResultGuidColumnsAfterItRefusedToPivotAHabitatVariable()
        {
            var reader = new SimulationReader(simulate(out _, out _));
            // A property of a type the reader has no results for; the pivoted table then has no
            // columns at all.
            reader.AddProperty(typeof(HabitatData).GetProperty("Lichen"), null, TreatmentUnitResultType.Before);
            Assert.Equal(0, reader.GetPivotedDataTable(3, out _).Columns.Count);
            // After clearing, a known variable must give a result table that still has the Period
            // and ResultGuid columns, so the refused variable left no trace in the reader.
            reader.ClearProperties();
            reader.AddProperty(typeof(ForestData).GetProperty("Volume"), null, TreatmentUnitResultType.Before);
            var units = reader.GetResultDataSet().Tables[0];
            Assert.True(units.Columns.Contains("Period") && units.Columns.Contains("ResultGuid"));
        }

        // A reader of one stand's results pivots it as a reader of all stands does: a row for each of its programs.
        [Fact]
        public void APivotedTableOfOneStandHasARowForEachOfItsPrograms()
        {
            var simulation = simulate(out _, out var configuration);
            Guid unit;
            int programs;
            using (var db = configuration.TargetDb.CreateResultContext())
            {
                // Takes the unit of the first stored row and counts its distinct alternative
                // numbers: the rows that the reader limited to that unit must pivot into.
                unit = db.Results.First().TreatmentUnitGuid;
                programs = db.Results.Where(r => r.TreatmentUnitGuid == unit).Select(r => r.AlternativeNo).Distinct().Count();
            }
            // Setting TreatmentUnitGuid limits the reader to one unit; without it the reader
            // covers all units.
            var reader = new SimulationReader(simulation) { TreatmentUnitGuid = unit };
            reader.AddProperty(typeof(ForestData).GetProperty("Volume"), null, TreatmentUnitResultType.Before);
            Assert.Equal(programs, reader.GetPivotedDataTable(3, out _).Rows.Count);
        }

        [Fact]
        public void AnAlternativesDetailsShowItsVolumeInEachPeriodAsTheResultDatabaseHoldsIt()
        {
            var simulation = simulate(out var project, out var configuration);
            // Alternative 1's stored volumes: ordered by unit and then by period, the first three
            // are the three periods of the unit with the smallest GUID.
            float[] stored;
            using (var db = configuration.TargetDb.CreateResultContext())
                stored = db.Results.Include(r => r.ResultForestData).Where(r => r.AlternativeNo == 1).ToList()
                    .OrderBy(r => r.TreatmentUnitGuid).ThenBy(r => r.Period).Take(3).Select(r => r.ResultForestData.VolumeBefore.Value).ToArray();
            // Alternative details: the simulation, its first unit and alternative 1 picked in the dialog, the volume ticked among its variables.
            Step = () =>
            {
                var dialog = Open<Teldevex.Heureka.DomainLayer.ResultHandling.UI.SelectAlternativeDialog>();
                if (dialog == null)
                    return false;
                Post(dialog, () =>
                {
                    var tree = Find<System.Windows.Forms.TreeView>(dialog).Single(t => t.Name == "treeView1");
                    tree.Nodes[0].Expand();
                    // Picks the unit node with the smallest GUID tag. The database rows were
                    // sorted only after ToList, so both orderings use the same in-memory Guid
                    // comparison and point to the same unit.
                    var units = tree.Nodes[0].Nodes.Cast<System.Windows.Forms.TreeNode>().OrderBy(n => (Guid)n.Tag).First();
                    units.Expand();
                    // The alternative nodes below the unit are tagged with their alternative
                    // number; 1 matches the rows read above.
                    tree.SelectedNode = units.Nodes.Cast<System.Windows.Forms.TreeNode>().Single(n => (int)n.Tag == 1);
                    tick(dialog, typeof(ForestData), "Volume");
                    Find<System.Windows.Forms.Button>(dialog).Single(b => b.Name == "okButton").PerformClick();
                });
                return true;
            };
            var tabs = Find<Crownwood.DotNetMagic.Controls.TabbedGroups>(Form).Single();
            // The command opens the dialog that the Step answers, then shows the alternative on a
            // new page in the main window's tabs.
            new Teldevex.Heureka.DomainLayer.ResultHandling.UI.ViewAlternativeDetailsCommand(tabs).Do();
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            var grid = Find<System.Windows.Forms.DataGridView>(Find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.AlternativeViewerControl>(Form).Single()).Single();
            // One row per variable, a column per period: the volume of each period as the simulation stored it.
            var row = grid.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Single(r => r.Cells[1].FormattedValue.ToString().StartsWith("Volume"));
            // The period values start at the fourth cell; both sides are rounded to two decimals,
            // since the stored values are floats while the grid holds converted numbers.
            Assert.Equal(stored.Select(v => Math.Round(v, 2)), row.Cells.Cast<System.Windows.Forms.DataGridViewCell>().Skip(3).Select(c => Math.Round(Convert.ToDouble(c.Value), 2)));
        }

        [Fact]
        public void TheTreatmentProgramsPageListsEachUnitsProgramsAndOpensOnesDetailsWithItsFelling()
        {
            var simulation = simulate(out var project, out var configuration);
            var tabs = Find<Crownwood.DotNetMagic.Controls.TabbedGroups>(Form).Single();
            new Teldevex.Heureka.DomainLayer.ResultHandling.UI.AddTreatmentProgramPagesCommand(new List<Simulation> { simulation }, tabs).Do();
            var page = Find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.TreatmentProgramsControl>(Form).Single();
            // False sorts before true, so the list whose DisplayMember is Description (the units)
            // comes first and the alternatives list second.
            var lists = Find<System.Windows.Forms.ListBox>(page).OrderBy(l => l.DisplayMember != "Description").ToList();
            Assert.Equal(new[] { "S1", "S2" }, lists[0].Items.Cast<Teldevex.Heureka.BaseLayer.Database.ResultDb.Models.TreatmentUnitResultEntity>().Select(t => t.Description).OrderBy(d => d));
            // Selecting S1 by its description, not its position, since the list order need not be
            // alphabetical; the alternatives list then shows S1's programs 1 and 2.
            lists[0].SelectedIndex = lists[0].Items.Cast<Teldevex.Heureka.BaseLayer.Database.ResultDb.Models.TreatmentUnitResultEntity>().ToList().FindIndex(t => t.Description == "S1");
            Assert.Equal(new[] { 1, 2 }, lists[1].Items.Cast<int>());
            // The felled volume of alternative 1 as the simulation stored it, period by period.
            var periods = new Dictionary<int, double>();
            using (var db = configuration.TargetDb.CreateResultContext())
                foreach (var r in db.Results.Include(r => r.ResultTreatmentData).Include(r => r.TreatmentUnit).Where(r => r.AlternativeNo == 1).ToList().Where(r => r.TreatmentUnit.Description == "S1"))
                    periods[r.Period] = r.ResultTreatmentData.Sum(t => t.VolumeCutTotal ?? 0);
            // At least one period must have a felling, or a table of zeros would pass the
            // comparison at the end.
            Assert.Contains(periods.Values, v => v > 0);
            // View details with alternative 1 selected, the treatment's cut volume ticked in the dialog.
            lists[1].SelectedItem = 1;
            // Set inside the dialog's thread and read after the dialog closes.
            bool okShown = false;
            Step = () =>
            {
                var dialog = Open<Teldevex.Heureka.DomainLayer.ResultHandling.UI.SelectAlternativeDialog>();
                if (dialog == null)
                    return false;
                Post(dialog, () =>
                {
                    // The dialog opens at its properties pane's width, its OK button inside it.
                    var ok = Find<System.Windows.Forms.Button>(dialog).Single(b => b.Name == "okButton");
                    // The OK button's bounds, taken to screen coordinates and then back into the
                    // dialog's client coordinates, must lie wholly inside the client area;
                    // Rectangle.Contains with a rectangle needs full containment.
                    okShown = dialog.ClientRectangle.Contains(dialog.RectangleToClient(ok.RectangleToScreen(ok.ClientRectangle)));
                    tick(dialog, typeof(Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentData), "VolumeCutTotal");
                    ok.PerformClick();
                });
                return true;
            };
            // The page's View details button opens the same alternative selection dialog, with S1
            // and alternative 1 already selected on the page.
            Find<System.Windows.Forms.Button>(page).Single(b => b.Text == "View details").PerformClick();
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            Assert.True(okShown);
            var grid = Find<System.Windows.Forms.DataGridView>(Find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.AlternativeViewerControl>(Form).Single()).Single();
            // The alternative's page: the cut volume of each period, the felling where the simulation stored it.
            var row = grid.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Single(r => r.Cells[1].FormattedValue.ToString().StartsWith("Volume Cut"));
            // Periods ordered by number, against the period cells from the fourth cell on, both
            // rounded to two decimals.
            Assert.Equal(periods.OrderBy(p => p.Key).Select(p => Math.Round(p.Value, 2)), row.Cells.Cast<System.Windows.Forms.DataGridViewCell>().Skip(3).Select(c => Math.Round(Convert.ToDouble(c.Value), 2)));
        }

        [Fact]
        public void AReportOfTheSimulationsFirstProgramsTotalsTheirVolumeEachPeriod()
        {
            var simulation = simulate(out var project, out var configuration);
            var definition = ReportDefinition.NewReportDefinition();
            // One column: the sum of volume before treatment over the total actual area.
            definition.PeriodAggregates.Add(new SimplePeriodAggregate(new ResultProperty(typeof(ForestData).GetProperty("Volume"), TreatmentUnitResultType.Before), AggregateType.Sum, AreaType.TotalActualArea));
            // Saved in the reports folder, then opened on the report page for the simulation's optimization (each unit's first program).
            var folder = ((ReportManager)Teldevex.Heureka.BaseLayer.Services.Service<IReportManager>.Get()).GetDefaultReportFolder();
            // A unique name so a report left by an earlier run cannot clash with this one; the
            // finally block removes it again.
            definition.Name = $"Volume {Guid.NewGuid():N}";
            folder.Add(definition);
            folder.Save(definition);
            Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportViewer viewer;
            try
            {
                var tabs = Find<Crownwood.DotNetMagic.Controls.TabbedGroups>(Form).Single();
                new Teldevex.Heureka.BaseLayer.UICommands.OpenTabPageCommand(tabs, "Tables and graphs",
                    () => new Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportContainerControl(false)).Do();
                var page = Find<Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportContainerControl>(Form).Single();
                IEnumerable<System.Windows.Forms.TreeNode> nodes(System.Windows.Forms.TreeNodeCollection c) => c.Cast<System.Windows.Forms.TreeNode>().SelectMany(n => new[] { n }.Concat(nodes(n.Nodes)));
                // Checks the report's node anywhere in the page's tree, and the first result in
                // the result list, before View.
                nodes(Find<System.Windows.Forms.TreeView>(page).Single().Nodes).Single(n => n.Text == definition.Name).Checked = true;
                Find<System.Windows.Forms.CheckedListBox>(page).Single().SetItemChecked(0, true);
                Find<System.Windows.Forms.Button>(page).Single(b => b.Text == "View").PerformClick();
                Assert.True(Errors.Count == 0, string.Join("\n", Errors));
                viewer = Find<Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportViewer>(page).Single();
                // Save as CSV from the table's context menu, into a file named in the save dialog.
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
                // The next file dialog gets this path and is confirmed with Save.
                Step = () => ForestWindowTests.answerFileDialog(Path.Combine(Folder, "Volume.csv"), "Save");
                Find<System.Windows.Forms.DataGridView>(viewer).Single().ContextMenuStrip.Items.Cast<System.Windows.Forms.ToolStripItem>().Single(i => i.Text == "Save as CSV...").PerformClick();
            }
            finally
            {
                // Runs even when an assertion above fails, so the shared default report folder
                // does not keep the test's report.
                folder.Delete(folder.ReportDefinitions.Single(r => r.Name == definition.Name));
            }
            // Its total each period: the chosen programs' volume per hectare times their units' area, as stored.
            using (var db = configuration.TargetDb.CreateResultContext())
            {
                // Two chosen programs, one for each of the two stands.
                var chosen = db.OptimizationResults.ToList();
                Assert.Equal(2, chosen.Count);
                var stored = db.Results.Include(r => r.ResultForestData).Include(r => r.TreatmentUnit).ToList()
                    .Where(r => chosen.Any(c => c.TreatmentUnitGuid == r.TreatmentUnitGuid && c.AlternativeNo == r.AlternativeNo))
                    .GroupBy(r => r.Period).OrderBy(g => g.Key).Select(g => Math.Round(g.Sum(r => r.ResultForestData.VolumeBefore.Value * r.TreatmentUnit.Area.Value), 4));
                // The period totals are the third column of the report table.
                Assert.Equal(stored, viewer.ReportTable.Rows.Cast<DataRow>().Select(r => Math.Round(Convert.ToDouble(r[2]), 4)));
                // The file: a line of column names, then each period's total as shown.
                var lines = File.ReadAllLines(Path.Combine(Folder, "Volume.csv")).Select(l => l.Split(new[] { System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator }, StringSplitOptions.None)).ToList();
                Assert.Equal(new[] { "Period", "PeriodYear" }, lines[0].Take(2));
                // Each line after the header holds the period's total in its third field, the same
                // totals as the table.
                Assert.Equal(stored, lines.Skip(1).Select(l => Math.Round(double.Parse(l[2]), 4)));
            }
        }

        [Fact]
        public void ADiagramOnTheReportPageShowsTheSimulationsFirstProgramsStoredVolumeEachPeriod()
        {
            simulate(out var project, out var configuration);
            // A diagram of the standing volume, saved as the diagram settings save it.
            var diagram = new Teldevex.Heureka.DomainLayer.Diagram.DynamicDiagram { Name = $"Volume {Guid.NewGuid():N}", Header = "Volume", XAxisLabel = "Period", YAxisLabel = "m3sk", ChartType = Teldevex.Heureka.DomainLayer.Diagram.ChartType.Line };
            // The standing volume before treatment as the only Y axis column.
            diagram.YAxisColumns.Add(new Teldevex.Heureka.DomainLayer.Diagram.Column(typeof(ForestData).GetProperty("Volume"), null, TreatmentUnitResultType.Before, false));
            // Saved with the project so the report page lists the diagram by its Name.
            diagram.Save(project);
            try
            {
                // The report page in a tab: the diagram and the simulation's result checked, then View.
                var tabs = Find<Crownwood.DotNetMagic.Controls.TabbedGroups>(Form).Single();
                new Teldevex.Heureka.BaseLayer.UICommands.OpenTabPageCommand(tabs, "Tables and graphs",
                    () => new Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportContainerControl(false)).Do();
                var page = Find<Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportContainerControl>(Form).Single();
                IEnumerable<System.Windows.Forms.TreeNode> nodes(System.Windows.Forms.TreeNodeCollection c) => c.Cast<System.Windows.Forms.TreeNode>().SelectMany(n => new[] { n }.Concat(nodes(n.Nodes)));
                // Checking the diagram's node and the first result chooses what View draws.
                nodes(Find<System.Windows.Forms.TreeView>(page).Single().Nodes).Single(n => n.Text == diagram.Name).Checked = true;
                var results = Find<System.Windows.Forms.CheckedListBox>(page).Single();
                results.SetItemChecked(0, true);
                Find<System.Windows.Forms.Button>(page).Single(b => b.Text == "View").PerformClick();
                Assert.True(Errors.Count == 0, string.Join("\n", Errors));
                // The page must hold exactly one graph pane with exactly one curve, the volume
                // column.
                var curve = Find<ZedGraph.ZedGraphControl>(page).Single().MasterPane.PaneList.Single().CurveList.Single();
                // Each period's point: the chosen programs' volume per hectare (as the reader rounds it) times their units' area, as stored.
                using (var db = configuration.TargetDb.CreateResultContext())
                {
                    var chosen = db.OptimizationResults.ToList();
                    var stored = db.Results.Include(r => r.ResultForestData).Include(r => r.TreatmentUnit).ToList()
                        .Where(r => chosen.Any(c => c.TreatmentUnitGuid == r.TreatmentUnitGuid && c.AlternativeNo == r.AlternativeNo))
                        .GroupBy(r => r.Period).OrderBy(g => g.Key).Select(g => Math.Round(g.Sum(r => Math.Round(r.ResultForestData.VolumeBefore.Value, 2) * r.TreatmentUnit.Area.Value), 2));
                    // Each curve point's Y value is that period's total, in period order.
                    Assert.Equal(stored, Enumerable.Range(0, curve.Points.Count).Select(i => Math.Round(curve.Points[i].Y, 2)));
                }
            }
            finally
            {
                ((Teldevex.Heureka.DomainLayer.Diagram.DiagramManager)Teldevex.Heureka.BaseLayer.Services.Service<IDiagramManager>.Get()).Delete(diagram);
            }
        }

        [Fact]
        public void TheReportPageRefusesToViewWithoutAResultOrWithoutAReport()
        {
            simulate(out var project, out var configuration);
            var tabs = Find<Crownwood.DotNetMagic.Controls.TabbedGroups>(Form).Single();
            new Teldevex.Heureka.BaseLayer.UICommands.OpenTabPageCommand(tabs, "Tables and graphs",
                () => new Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportContainerControl(false)).Do();
            var page = Find<Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportContainerControl>(Form).Single();
            var messages = new List<string>();
            // Records each message box's text and closes it; returning false keeps the callback
            // watching for the next box.
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                {
                    messages.Add((string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
                    Post(box, () => box.Close());
                }
                return false;
            };
            // View with nothing checked, then with the simulation's result checked but no report.
            var view = Find<System.Windows.Forms.Button>(page).Single(b => b.Text == "View");
            // With nothing checked the page must refuse at once and not open a viewer.
            view.PerformClick();
            // With a result checked but no report, the second refusal names the report.
            Find<System.Windows.Forms.CheckedListBox>(page).Single().SetItemChecked(0, true);
            view.PerformClick();
            // Cleared so later windows are not closed by this callback.
            Step = null;
            // Both messages, in the order of the two clicks; no viewer was created by either.
            Assert.Equal(new[] { "No result selected", "No report selected" }, messages);
            Assert.Empty(Find<Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportViewer>(page));
        }

        [Fact]
        public void TheSimulationReportShowsWhatTheSimulationStoredAndSaysSoWhereThereIsNone()
        {
            var simulation = simulate(out var project, out var configuration);
            string stored;
            using (var db = configuration.TargetDb.CreateResultContext())
                stored = db.Simulations.Single(s => s.SimulationGuid == simulation.Guid).ReportData;
            Assert.Contains("Discount rate", stored);
            // It names the result database the simulation wrote to, which File › New made in the project's folder.
            Assert.Contains($"Result Database: SQLite; {Path.Combine(project.Directory, "Databases", "ResultDb.db")}", stored);
            // Beside it a simulation not yet run, which holds no report.
            var unrun = configuration.SimulationManager.NewSimulation(SimulationType.Strategic, new Dictionary<Type, IList<ResultProperty>>(), "Not run", 2024, 2024);
            using (var dialog = new Teldevex.Heureka.DomainLayer.ResultHandling.UI.SimulationReportDialog(new[] { simulation, unrun }))
            {
                // Each tab of the dialog, keyed by its title, to the text of the one text box it
                // holds.
                var text = Find<System.Windows.Forms.TabPage>(dialog).ToDictionary(t => t.Text, t => Find<System.Windows.Forms.TextBox>(t).Single().Text);
                // Line endings are reduced to a newline on both sides, so only the text itself is
                // compared.
                Assert.Equal(stored.Replace("\r\n", "\n"), text[simulation.DisplayName].Replace(Environment.NewLine, "\n"));
                // The tab of the simulation that was never run holds only this sentence.
                Assert.Equal("There is no report data.", text[unrun.DisplayName]);
            }
        }

        // The project saved and opened again: its new simulation manager reads the simulation back from
        // the result database with the result types and variables it was saved with.
        [Fact]
        public void ASimulationReadBackFromAReopenedProjectHasTheResultTypesAndVariablesItWasSavedWith()
        {
            var simulation = simulate(out var project, out _);
            // Saved to its file and loaded again, so the simulation is read from storage rather
            // than taken from memory.
            new SaveProjectCommand(project).Do();
            var read = ResultConfiguration.GetResultConfiguration(Projects.LoadProject(project.FileName, true)).SimulationManager.Simulations.Single(s => s.Guid == simulation.Guid);
            // Both lists are sorted first, since the order they are read back in need not be the
            // order they were saved in.
            Assert.Equal(simulation.ResultTypes.OrderBy(t => t.Name), read.ResultTypes.OrderBy(t => t.Name));
            Assert.Equal(simulation.SelectedProperties.OrderBy(p => p), read.SelectedProperties.OrderBy(p => p));
        }

        [Fact]
        public void TheOptimizationResultsPageListsTheSimulationsOptimizationAndShowsItsProgramsVolumeEachPeriod()
        {
            var simulation = simulate(out var project, out var configuration);
            var tabs = Find<Crownwood.DotNetMagic.Controls.TabbedGroups>(Form).Single();
            new Teldevex.Heureka.BaseLayer.UICommands.OpenTabPageCommand(tabs, "Optimization results",
                () => new Teldevex.Heureka.DomainLayer.ResultHandling.UI.OptimizationResultContainerControl()).Do();
            var page = Find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.OptimizationResultContainerControl>(Form).Single();
            // The user clicks into the details tab: it builds the result list and the details.
            var pages = Find<System.Windows.Forms.TabControl>(page).Single();
            // Switching to the second tab and back raises the tab change that builds the page's
            // contents; DoEvents runs the messages waiting in the queue before the list is looked
            // up.
            pages.Focus();
            pages.SelectedIndex = 1;
            pages.SelectedIndex = 0;
            System.Windows.Forms.Application.DoEvents();
            var list = Find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.ResultListControl>(page).Single();
            // The simulation, then its optimization, then View.
            var boxes = Find<System.Windows.Forms.ListBox>(list).ToList();
            // The simulation list allows one selection; the other list box holds the selected
            // simulation's optimizations.
            var simulations = boxes.Single(b => b.SelectionMode == System.Windows.Forms.SelectionMode.One);
            simulations.SelectedItem = simulations.Items.Cast<Simulation>().Single(s => s.Guid == simulation.Guid);
            var optimizations = boxes.Single(b => b != simulations);
            // The first optimization, the one the simulation run made.
            optimizations.SelectedIndex = 0;
            Find<System.Windows.Forms.ToolStrip>(list).Single().Items.Cast<System.Windows.Forms.ToolStripItem>().Single(i => i.Text == "View optimization result details").PerformClick();
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            // The volume chosen: a row a unit (its chosen program), its volume of each period as stored.
            var details = Find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.OptimizationResultDetailsControl>(page).Single();
            var variable = Find<System.Windows.Forms.ComboBox>(details).Single();
            // Choosing the variable in the details combo box fills the grid with its values per
            // period.
            variable.SelectedItem = variable.Items.Cast<System.Reflection.PropertyInfo>().Single(p => p.DeclaringType == typeof(ForestData) && p.Name == "Volume");
            var grid = Find<System.Windows.Forms.DataGridView>(details).Single();
            Dictionary<string, double[]> stored;
            using (var db = configuration.TargetDb.CreateResultContext())
            {
                var chosen = db.OptimizationResults.ToList();
                stored = db.Results.Include(r => r.ResultForestData).Include(r => r.TreatmentUnit).ToList()
                    .Where(r => chosen.Any(c => c.TreatmentUnitGuid == r.TreatmentUnitGuid && c.AlternativeNo == r.AlternativeNo))
                    .GroupBy(r => r.TreatmentUnit.Description).ToDictionary(g => g.Key, g => g.OrderBy(r => r.Period).Select(r => Math.Round((double)r.ResultForestData.VolumeBefore.Value, 2)).ToArray());
            }
            // The grid has one row for each unit, named by its Description column.
            Assert.Equal(stored.Keys.OrderBy(k => k), grid.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Select(r => r.Cells["Description"].Value.ToString()).OrderBy(k => k));
            foreach (System.Windows.Forms.DataGridViewRow row in grid.Rows)
                Assert.Equal(stored[row.Cells["Description"].Value.ToString()],
                    Enumerable.Range(0, 3).Select(p => Math.Round(Convert.ToDouble(row.Cells.Cast<System.Windows.Forms.DataGridViewCell>().Single(c => c.OwningColumn.Name.StartsWith("ForestData Volume") && c.OwningColumn.Name.EndsWith($"Period {p}")).Value), 2)));
        }

        [Fact]
        public void DeletingASimulationFromTheResultListRemovesItsResultsAndOptimizations()
        {
            var simulation = simulate(out var project, out var configuration);
            var tabs = Find<Crownwood.DotNetMagic.Controls.TabbedGroups>(Form).Single();
            new Teldevex.Heureka.BaseLayer.UICommands.OpenTabPageCommand(tabs, "Optimization results",
                () => new Teldevex.Heureka.DomainLayer.ResultHandling.UI.OptimizationResultContainerControl()).Do();
            var page = Find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.OptimizationResultContainerControl>(Form).Single();
            var pages = Find<System.Windows.Forms.TabControl>(page).Single();
            pages.Focus();
            pages.SelectedIndex = 1;
            pages.SelectedIndex = 0;
            System.Windows.Forms.Application.DoEvents();
            var list = Find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.ResultListControl>(page).Single();
            // Simulation results, the simulation chosen, Delete result, Yes.
            var tools = Find<System.Windows.Forms.ToolStrip>(list).Single().Items.Cast<System.Windows.Forms.ToolStripItem>().ToList();
            ((System.Windows.Forms.ToolStripComboBox)tools[0]).SelectedIndex = 0;
            var simulations = Find<System.Windows.Forms.ListBox>(list).Single(b => b.SelectionMode == System.Windows.Forms.SelectionMode.One);
            simulations.SelectedItem = simulations.Items.Cast<Simulation>().Single(s => s.Guid == simulation.Guid);
            using (var db = configuration.TargetDb.CreateResultContext())
                Assert.True(db.Results.Any(r => r.SimulationGuid == simulation.Guid) && db.OptimizationResults.Any(r => r.SimulationGuid == simulation.Guid));
            Step = () =>
            {
                var box = MessageBox();
                if (box == null)
                    return false;
                // Clicks Yes on the confirmation box; the ampersand of the button's access key is
                // removed before comparing.
                Post(box, () => Find<System.Windows.Forms.Button>(box).Single(b => b.Text.Replace("&", "") == "Yes").PerformClick());
                return true;
            };
            tools.Single(i => i.Text == "Delete result").PerformClick();
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            // The simulation list is emptied on the page as well as in the database.
            Assert.Empty(simulations.Items);
            using (var db = configuration.TargetDb.CreateResultContext())
            {
                Assert.False(db.Simulations.Any(s => s.SimulationGuid == simulation.Guid));
                Assert.False(db.Results.Any(r => r.SimulationGuid == simulation.Guid) || db.TreatmentUnits.Any(t => t.SimulationGuid == simulation.Guid));
                // This simulation was the only one in the project's result database, so no forest
                // data rows or optimizations of any kind may remain.
                Assert.False(db.Set<Teldevex.Heureka.BaseLayer.Database.ResultDb.Models.ForestDataResultEntity>().Any());
                Assert.False(db.Optimizations.Any() || db.OptimizationResults.Any());
            }
        }

        [Fact]
        public void TheForestDataOverviewOfASimulationOpensInATabWithItsUnitsTotalVolume()
        {
            var simulation = simulate(out var project, out var configuration);
            var analysis = project.GetItem<Teldevex.Heureka.DomainLayer.Forest.AnalysisArea>();
            // The simulation picked in the overview's dialog, then OK.
            Step = () =>
            {
                var dialog = Open<Teldevex.Heureka.DomainLayer.ResultHandling.UI.ForestDataOverviewDialog>();
                if (dialog == null)
                    return false;
                Post(dialog, () =>
                {
                    var grid = Find<System.Windows.Forms.DataGridView>(dialog).Single();
                    // Makes the simulation's first row current, using its first visible cell,
                    // since a hidden cell cannot be made the current cell.
                    grid.CurrentCell = grid.Rows[0].Cells.Cast<System.Windows.Forms.DataGridViewCell>().First(c => c.Visible);
                    Find<System.Windows.Forms.Button>(dialog).Single(b => b.Name == "okButton").PerformClick();
                });
                return true;
            };
            var tabs = Find<Crownwood.DotNetMagic.Controls.TabbedGroups>(Form).Single();
            // The command opens the selection dialog that the Step answers, then the overview in a
            // new tab.
            new Teldevex.Heureka.DomainLayer.ResultHandling.UI.ForestDataOverviewCommand(tabs, "Forest data ").Do();
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            // Its table: the simulation's two units and their volume, each unit's initial volume per hectare times its area.
            var table = Find<System.Windows.Forms.DataGridView>(Find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts.ForestDataChartControl>(Form).Single()).Single();
            // The table may be filled after the command returns; up to 100 rounds of 100 ms, about
            // ten seconds, process messages until it has rows.
            for (int i = 0; i < 100 && table.Rows.Count == 0; i++)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            // Finds the row whose first cell shows the label and returns the text of its second
            // cell.
            string cell(string label) => table.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Single(r => r.Cells[0].FormattedValue.ToString() == label).Cells[1].FormattedValue.ToString();
            double volume;
            using (var db = analysis.ForestDb.CreateForestContext())
                volume = db.TreatmentUnits.Include(t => t.InitialState_ForestData).ToList().Sum(t => t.InitialState_ForestData.Volume.Value * t.Area);
            Assert.Equal("2", cell("Number of treatment units"));
            // The overview shows the total rounded to one decimal.
            Assert.Equal(Math.Round(volume, 1), double.Parse(cell("Total volume")));
        }

        [Fact]
        public void TheInitialStateOfAnAreaIsGeneratedAndTheForestDataOverviewShowsItsVolumeByAgeClass()
        {
            var project = NewProject("State");
            // The legal minimum final felling ages are not among the program's files: the user's own stand in.
            ControlCategory.GetDefault(project).GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentModelControlTable>().MinFinalFellingAges =
                new Teldevex.Heureka.DomainLayer.Forest.SpeciesIntCollection(70);
            var analysis = project.GetItem<Teldevex.Heureka.DomainLayer.Forest.AnalysisArea>();
            // A spruce stand of one plot in the project's forest database.
            using (var db = analysis.ForestDb.CreateForestContext())
            {
                // One plot with ten trees of species code 20, diameters 20 to 29 and heights 180
                // to 225, all aged 60.
                var plot = new Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.ReferenceUnitEntity
                {
                    ReferenceUnitGuid = Guid.NewGuid(), PlotArea = 100f, Latitude = 63, Altitude = 300, SiteIndex = 26, MeanAgeTotal = 60,
                    Date = DateOnly.FromDateTime(new DateTime(2024, 6, 1)), CreatedDate = DateTime.Now,
                };
                for (int i = 0; i < 10; i++)
                    plot.Trees.Add(new Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.TreeEntity
                        { TreeGuid = Guid.NewGuid(), SpeciesCode = 20, Diameter = 20 + i, Height = 180 + 5 * i, Age = 60, OriginalId = i });
                db.ReferenceUnits.Add(plot);
                // The treatment unit covers 2 ha through a single cell pointing at the plot; it is
                // placed in a new area so GetRootAreas finds it.
                var unit = new Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.TreatmentUnitEntity
                {
                    TreatmentUnitGuid = Guid.NewGuid(), Area = 2f, Date = plot.Date, CreatedDate = DateTime.Now, Description = "1",
                    Cells = { new Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.CellEntity { CellGuid = Guid.NewGuid(), ReferenceUnitGuid = plot.ReferenceUnitGuid, DirectCountyCode = 5 } },
                };
                db.Areas.Add(new Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Block", TreatmentUnits = { unit } });
                db.SaveChanges();
            }
            // The area added to the analysis area with all its units selected, as in the area explorer.
            var areas = analysis.GetRootAreas().ToList();
            // Adds the root areas and selects all their units, as the area explorer does.
            analysis.AddAreas(areas);
            areas.ForEach(a => a.SelectAllTreatmentUnits());
            // The initial state manager is taken from the service registry and must be given the
            // project before the page uses it.
            var state = Teldevex.Heureka.BaseLayer.Services.Service<Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling.InitialStateManager>.Get();
            state.SetProject(project);
            // The initial state page in a tab: Calculate initial state, and OK (or Yes) to each question it asks.
            var tabs = Find<Crownwood.DotNetMagic.Controls.TabbedGroups>(Form).Single();
            new Teldevex.Heureka.BaseLayer.UICommands.OpenTabPageCommand(tabs, "Initial state",
                () => new Teldevex.Heureka.DomainLayer.ResultHandling.UI.InitialStateContainerControl(state)).Do();
            var page = Find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.InitialStateContainerControl>(Form).Single();
            // Answers every box with OK, or else Yes, and returns false so that each later box is
            // answered too.
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                    Post(box, () => Find<System.Windows.Forms.Button>(box).First(b => b.Text.Replace("&", "") == "OK" || b.Text.Replace("&", "") == "Yes").PerformClick());
                return false;
            };
            Find<System.Windows.Forms.ToolStrip>(page).SelectMany(t => t.Items.Cast<System.Windows.Forms.ToolStripItem>()).Single(i => i.Text == "Calculate initial state").PerformClick();
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            Assert.Single(analysis.SelectedTreatmentUnitGuids);
            // The out parameter lists the selected units that now have a generated initial state;
            // there is one.
            state.InitialStateExists(analysis.SelectedTreatmentUnitGuids, false, out var generated);
            Assert.Single(generated);
            // The unit's forest data as the initial state stored it: a stocked spruce stand has a volume.
            double volume;
            using (var db = analysis.ForestDb.CreateForestContext())
                volume = db.TreatmentUnits.Include(t => t.InitialState_ForestData).Single().InitialState_ForestData.Volume.Value;
            Assert.True(volume > 0);

            // The page's forest data overview: its graph shows the area's volume
            // (2 ha at the unit's volume per hectare) in the unit's age class.
            var graph = Find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts.CustomizableGraphControl>(page).Single();
            var chart = Find<System.Windows.Forms.DataVisualization.Charting.Chart>(graph).Single();
            // Beside it, the forest data table of the same state.
            var table = Find<System.Windows.Forms.DataGridView>(Find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts.ForestDataChartControl>(page).Single()).Single();
            // Waits up to ten seconds until both the chart has a series and the table has rows.
            for (int i = 0; i < 100 && (chart.Series.Count == 0 || table.Rows.Count == 0); i++)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            var points = chart.Series.Single().Points;
            Assert.NotEqual(0, table.Rows.Count);
            // Volume per hectare times the unit's 2 ha, summed over all the series points, within
            // three decimals.
            Assert.Equal(2 * volume, points.Sum(p => p.YValues[0]), 3);
            // The one point with a volume must lie inside the custom X axis label "61-".
            Assert.Equal("61-", chart.ChartAreas[0].AxisX.CustomLabels.Single(l => l.FromPosition < points.Single(p => p.YValues[0] > 0).XValue
                && l.ToPosition > points.Single(p => p.YValues[0] > 0).XValue).Text);

            // The chart templates: the area by each class on the X axis holds the unit's 2 ha (the species class shows volume).
            var combos = Find<System.Windows.Forms.ComboBox>(graph).ToList();
            var x = combos.Single(c => c.Name == "_xAxisComboBox");
            var y = combos.Single(c => c.Name == "_yAxisComboBox");
            // Iterates over a copy of the items, so changing the selection does not change the
            // collection being enumerated.
            foreach (var template in x.Items.Cast<object>().ToList())
            {
                x.SelectedItem = template;
                bool species = template is Teldevex.Heureka.DomainLayer.ResultHandling.CustomizableGraphCalculator.SpeciesClass;
                if (!species)
                    y.SelectedIndex = 1;
                // Polls until the graph has finished updating and has a series, at most 100 rounds
                // of 50 ms.
                for (int i = 0; i < 100 && (graph.UpdatingGraph || chart.Series.Count == 0); i++)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.True(Errors.Count == 0, string.Join("\n", Errors));
                // The maturity (SKS) and management classes are the stand register's: a unit without one is in none.
                bool register = template is Teldevex.Heureka.DomainLayer.ResultHandling.CustomizableGraphCalculator.MaturitySKSClass
                    || template is Teldevex.Heureka.DomainLayer.ResultHandling.CustomizableGraphCalculator.ManagementClass;
                // Species classes sum to the area's volume, the two register classes to zero, and
                // every other class to the unit's 2 ha.
                Assert.Equal(species ? 2 * volume : register ? 0 : 2, chart.Series.Sum(s => s.Points.Sum(p => p.YValues[0])), 3);
            }
        }

        [Fact]
        public void TheReportBuilderMakesAndRenamesReportsAndRefusesOneWithoutNameOrColumnsWithItsOwnMessage()
        {
            NewProject("Reports");
            var manager = (ReportManager)Teldevex.Heureka.BaseLayer.Services.Service<IReportManager>.Get();
            var definition = ReportDefinition.NewReportDefinition();
            definition.Name = $"Volume {Guid.NewGuid():N}";
            definition.PeriodAggregates.Add(new SimplePeriodAggregate(new ResultProperty(typeof(ForestData).GetProperty("Volume"), TreatmentUnitResultType.Before), AggregateType.Sum, AreaType.TotalActualArea));
            var folder = manager.GetDefaultReportFolder();
            folder.Add(definition);
            folder.Save(definition);
            string renamed = $"Renamed {Guid.NewGuid():N}", created = $"Area {Guid.NewGuid():N}";
            var tabs = Find<Crownwood.DotNetMagic.Controls.TabbedGroups>(Form).Single();
            new Teldevex.Heureka.BaseLayer.UICommands.OpenTabPageCommand(tabs, "Tables and graphs",
                () => new Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportContainerControl(false)).Do();
            var page = Find<Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportManagerControl>(Form).Single();
            var tree = Find<System.Windows.Forms.TreeView>(page).Single();
            // Lists the top-level nodes and their direct children, two levels deep, which is as
            // deep as the report names sit here.
            IEnumerable<System.Windows.Forms.TreeNode> nodes() => tree.Nodes.Cast<System.Windows.Forms.TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<System.Windows.Forms.TreeNode>()));
            var tools = Find<System.Windows.Forms.ToolStrip>(page).Single().Items.Cast<System.Windows.Forms.ToolStripItem>().ToList();
            // Each builder the page opens gets these answers in turn, the next one after its message is closed.
            var messages = new List<string>();
            // One answer per opening of the builder dialog; waiting stops the next answer being
            // posted before the message box for the previous OK has been closed.
            var answers = new Queue<Action<System.Windows.Forms.Control, System.Windows.Forms.Form>>();
            bool waiting = false;
            Step = () =>
            {
                var box = MessageBox();
                var dialog = Open<Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportBuilderDialog>();
                if (box != null)
                {
                    // Mono's message box draws its text: it is kept in the form's msgbox_text.
                    messages.Add((string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
                    Post(box, () => box.Close());
                    waiting = false;
                }
                else if (dialog != null && Errors.Count > 0)
                    Post(dialog, () => dialog.Close());
                else if (dialog != null && !waiting && answers.Count > 0)
                {
                    // The box beside the "Name" label.
                    var label = Find<System.Windows.Forms.Label>(dialog).First(l => l.Text == "Name");
                    // The name box is the control after the label in the parent's Controls
                    // collection.
                    var name = label.Parent.Controls[label.Parent.Controls.IndexOf(label) + 1];
                    var answer = answers.Dequeue();
                    waiting = true;
                    Post(dialog, () => answer(name, dialog));
                }
                return false;
            };
            void ok(System.Windows.Forms.Form dialog) => Find<System.Windows.Forms.Button>(dialog).Single(b => b.Name == "_okButton").PerformClick();
            try
            {
                // Edit on the saved report: an empty name is refused, a new one renames the report's file.
                tree.SelectedNode = nodes().Single(n => n.Text == definition.Name);
                // The first answer empties the name and presses OK, which brings up the name
                // message; the second then renames the report.
                answers.Enqueue((name, dialog) => { name.Text = ""; ok(dialog); });
                answers.Enqueue((name, dialog) => { name.Text = renamed; ok(dialog); });
                tools.Single(i => i.Text == "Edit").PerformClick();
                Assert.Contains(nodes(), n => n.Text == renamed);
                // The folder must hold the new name and no longer the old one.
                Assert.Equal(new[] { renamed }, manager.GetDefaultReportFolder().ReportDefinitions.Select(r => r.Name).Where(n => n == renamed || n == definition.Name));
                // New: a named report without columns is refused; with the area sum added as its column it is saved.
                waiting = false;
                answers.Enqueue((name, dialog) => { name.Text = created; ok(dialog); });
                // The dialog stays open after the refusal, so the name already entered stays; this
                // answer only adds the area sum column and presses OK.
                answers.Enqueue((name, dialog) =>
                {
                    Find<Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox>(dialog).Single(c => c.Name == "_aggregateComboBox").SelectedValue = AggregateType.AreaSum;
                    Find<System.Windows.Forms.Button>(dialog).Single(b => b.Text == "Add column").PerformClick();
                    ok(dialog);
                });
                tools.Single(i => i.Text == "New").PerformClick();
                Step = null;
                Assert.True(Errors.Count == 0, string.Join("\n", Errors));
                Assert.Contains(nodes(), n => n.Text == created);
                Assert.IsType<AreaPeriodAggregate>(((ReportDefinition)manager.GetDefaultReportFolder().ReportDefinitions.Single(r => r.Name == created)).PeriodAggregates.Single());
                // Exactly two refusals, the name message first and the columns message second.
                Assert.Equal(2, messages.Count);
                Assert.Contains("Enter a name for the report.", messages[0]);
                Assert.Contains("Add at least one column to the report.", messages[1]);
            }
            finally
            {
                // Deletes any of the three report names the test may have left in the shared
                // default report folder.
                var left = manager.GetDefaultReportFolder();
                foreach (var report in left.ReportDefinitions.Where(r => r.Name == definition.Name || r.Name == renamed || r.Name == created).ToList())
                    left.Delete(report);
            }
        }
    }
}
