/*
 * Tests the forest part of the program in two ways. Some tests work directly on SQLite forest
 * databases that each test creates as a temporary file; the others go through the started
 * program's windows via ProgramHarness. The static helpers of ForestTests (addStands,
 * addStandRegisters, setAsideWithin) seed and read those databases, and the window tests reuse
 * them on the forest database of a new project. Each window test assigns the harness's Step a
 * lambda that finds whatever dialog or message box is open and moves an integer state on by one
 * action at a time, posting clicks; it then opens the first window with a menu or link click and
 * sets Step back to null before the assertions. ForestWindowTests also replaces the default data
 * file beside the runner in its constructor and writes the earlier bytes back in Dispose.
 */
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Xunit;

namespace PlanStart.Tests
{
    // The forest part (the domain layer's Forest, ForestDomainHandling, ForestDB, Import): each job through the
    // class its dialog or command runs, on a SQLite forest database the program creates.
    public class ForestTests
    {
        /// <summary>
        /// Each call makes a separate database: the file name carries a new GUID in "N" format (32
        /// hex digits, no dashes), so no two tests share one. The schema comes from the program's
        /// own CreateDatabaseAsync, so the database is the one the program itself would make.
        /// </summary>
        private static DBInfo newForestDb()
        {
            var info = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite,
                DbConnectionStringBuilder.Sqlite(Path.Combine(Path.GetTempPath(), $"planstart-forest-{Guid.NewGuid():N}.db")));
            // Wait blocks until the schema exists, and any failure surfaces here as an
            // AggregateException. The context is disposed before the DBInfo is returned, so
            // callers open their own contexts.
            using (var db = info.CreateForestContext()) db.CreateDatabaseAsync().Wait();
            return info;
        }

        // Two stand registers with one stand object each; a treatment unit is made from the first.
        internal static (Guid unit, Guid removed, Guid kept) addStandRegisters(DBInfo info)
        {
            // Both stand objects share StandId "1" and differ only in their register, so removing
            // register 1 has to pick by register and not by stand id.
            var removed = new StandObjectEntity { StandObjectGuid = Guid.NewGuid(), StandRegisterId = 1, StandId = "1" };
            var kept = new StandObjectEntity { StandObjectGuid = Guid.NewGuid(), StandRegisterId = 2, StandId = "1" };
            // The unit refers to the stand object of register 1. The removal tests read this link
            // to see whether it was cleared by a completed removal or left by a cancelled one.
            var unit = new TreatmentUnitEntity { TreatmentUnitGuid = Guid.NewGuid(), Description = "1", StandObjectGuid = removed.StandObjectGuid };
            using (var db = info.CreateForestContext())
            {
                // Register ids are given explicitly (1 and 2) because callers pass them to
                // StandRegisterDeleter and compare them with StandRegisterId.
                db.StandRegisters.Add(new StandRegisterEntity { StandRegisterId = 1, Description = "One" });
                db.StandRegisters.Add(new StandRegisterEntity { StandRegisterId = 2, Description = "Two" });
                db.StandObjects.AddRange(removed, kept);
                var area = new AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Area" };
                // The unit is saved through the area's TreatmentUnits collection: adding the area
                // makes EF Core insert the unit with it and fill in its area key.
                area.TreatmentUnits.Add(unit);
                db.Areas.Add(area);
                db.SaveChanges();
            }
            // The GUIDs were set before saving, so they stay valid after the context is gone.
            return (unit.TreatmentUnitGuid, removed.StandObjectGuid, kept.StandObjectGuid);
        }

        /// <summary>
        /// Seeds one area holding one treatment unit per id, each unit described by its id and the
        /// area described as "Area " plus the first id; for example ("North", "N2") gives "Area
        /// North" with two units. Duplicate ids make units with equal descriptions, which the
        /// ambiguous-id import relies on. Calling with no ids throws at standIds[0]. The GUIDs are
        /// returned in argument order.
        /// </summary>
        internal static Guid[] addStands(DBInfo info, params string[] standIds)
        {
            var units = standIds.Select(id => new TreatmentUnitEntity { TreatmentUnitGuid = Guid.NewGuid(), Description = id }).ToList();
            using (var db = info.CreateForestContext())
            {
                var area = new AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Area " + standIds[0] };
                units.ForEach(area.TreatmentUnits.Add);
                db.Areas.Add(area);
                db.SaveChanges();
            }
            return units.Select(u => u.TreatmentUnitGuid).ToArray();
        }

        /// <summary>
        /// Runs the retention patch importer synchronously (DoWork on this thread) on a temporary
        /// file holding one row per given line. The importer is returned so the caller can read
        /// ImportException and NumberOfLinks.
        /// </summary>
        private static RetentionPatchLinkageImporter import(DBInfo info, params string[] lines)
        {
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, lines);
            var importer = new RetentionPatchLinkageImporter(file, info);
            importer.DoWork();
            // The file is deleted only after DoWork returns, since the importer was given it by
            // path.
            File.Delete(file);
            return importer;
        }

        /// <summary>
        /// Reads back the unit that the given unit is set aside within, using a new context so the
        /// rows the importer saved are queried. Single throws if no unit has that GUID.
        /// </summary>
        internal static Guid? setAsideWithin(DBInfo info, Guid unit)
        {
            using var db = info.CreateForestContext();
            return db.TreatmentUnits.Single(t => t.TreatmentUnitGuid == unit).SetAsideWithinTreatmentUnit;
        }

        [Fact]
        public void AForestDatabaseTheProgramCreatesIsAcceptedAndOneWithoutItsTablesIsRefused()
        {
            // The created database must pass IsValidForestDb. The incomplete one is built from the
            // EF model by EnsureCreated and then loses its StandRegister table, so it must be
            // refused.
            var forest = newForestDb();
            var incomplete = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite,
                DbConnectionStringBuilder.Sqlite(Path.Combine(Path.GetTempPath(), $"planstart-incomplete-{Guid.NewGuid():N}.db")));
            using (var db = incomplete.CreateForestContext()) db.Database.EnsureCreated();
            // A second context runs the DROP, after the first has created the tables and been
            // disposed.
            using (var db = incomplete.CreateForestContext()) db.Database.ExecuteSqlRaw("DROP TABLE StandRegister");

            Assert.True(ForestManager.IsValidForestDb(forest));
            Assert.False(ForestManager.IsValidForestDb(incomplete));
        }

        [Fact]
        public void AnAmbiguousStandIdStopsTheImportAndWritesNothing()
        {
            var info = newForestDb();
            var units = addStands(info, "A", "B", "D", "D");

            var importer = import(info, "A;B", "D;A");

            Assert.NotNull(importer.ImportException);
            Assert.StartsWith("Error on line 2", importer.ImportException.Message);
            Assert.Equal(0, importer.NumberOfLinks);
            Assert.Null(setAsideWithin(info, units[1]));
        }

        // A row names the retention patch first and the stand it lies in second.
        [Fact]
        public void ARetentionPatchIsSetAsideWithinTheStandItLiesIn()
        {
            // Row "Patch;Stand" links units[0] to units[1]. The patch records the stand and the
            // stand records nothing, so the link runs one way only.
            var info = newForestDb();
            var units = addStands(info, "Patch", "Stand");

            var importer = import(info, "Patch;Stand");

            Assert.Equal(1, importer.NumberOfLinks);
            Assert.Equal(units[1], setAsideWithin(info, units[0]));
            Assert.Null(setAsideWithin(info, units[1]));
        }

        [Fact]
        public void AStandRegisterRemovalCancelledAfterItsFirstStepLeavesTheDatabaseAsItWas()
        {
            var info = newForestDb();
            var (unit, removed, _) = addStandRegisters(info);
            // Deletes register 1; the third argument is null.
            var deleter = new StandRegisterDeleter(info, 1, null);
            int steps = 0;
            // The handler counts ProgressChanged events and sets Cancel only on the second
            // (++steps == 2 is true just once), so the first step runs and the second asks to
            // stop. steps ending at 2 shows that no progress is reported after the cancel.
            deleter.ProgressChanged += (s, e) => e.Cancel = ++steps == 2;

            deleter.DoWork();

            using var db = info.CreateForestContext();
            Assert.Equal(2, steps);
            // Both registers, both stand objects and the unit's link to the removed stand object
            // are all still there, so nothing the first step changed was kept.
            Assert.Equal(2, db.StandRegisters.Count());
            Assert.Equal(2, db.StandObjects.Count());
            Assert.Equal(removed, db.TreatmentUnits.Single(t => t.TreatmentUnitGuid == unit).StandObjectGuid);
        }

        // A stand register's layers (StandObjectCalculator, as its import reads them): a first layer
        // of a species without a stem count adds nothing to the species' mean height and Dg, which
        // stay those of the layer with stems instead of becoming NaN.
        [Fact]
        public void AStandLayerWithoutStemsLeavesItsSpeciesMeanHeightAndDgThoseOfTheOtherLayers()
        {
            // Height per species is keyed by species group and Dg by species code, so spruce is
            // looked up both ways below.
            var spruce = Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesCodeConverter.GetSpeciesCode(Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode.Spruce);
            var entity = new StandObjectEntity { StandObjectGuid = Guid.NewGuid(), StandRegisterId = 1, StandId = "1" };
            // The first layer sets no Stems. Its height 10 and diameter 18 differ from the second
            // layer's, so any share of it in a mean would move the result away from 15 and 20.
            entity.StandObjectLayers.Add(new StandObjectLayerEntity { SpeciesCode = (int)spruce, MeanHeight = 10, MeanDiameter = 18 });
            entity.StandObjectLayers.Add(new StandObjectLayerEntity { SpeciesCode = (int)spruce, Stems = 300, MeanHeight = 15, MeanDiameter = 20 });
            var data = new StandObjectData(entity);

            // Compared to 6 decimal places; a NaN would fail the comparison.
            Assert.Equal(15, StandObjectCalculator.GetMeanHeightPerSpecies(data)[Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode.Spruce], 6);
            Assert.Equal(20, StandObjectCalculator.GetDGPerSpecies(data, new Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesDict())[spruce], 6);
        }

        // An all-zero species collection (such as SpeciesCollection.Zero) normalizes to zeros, not NaN.
        [Fact]
        public void NormalizingAnAllZeroSpeciesCollectionLeavesItsValuesZero()
        {
            // Each value of the normalized collection must be exactly 0.0. Dividing the zeros by
            // their zero sum in double arithmetic would give NaN instead, since 0.0 / 0.0 is NaN.
            Assert.All(SpeciesCollection.Zero.Normalize(), v => Assert.Equal(0.0, v));
        }

        // Lowering the class count in the species class editor puts the species of the dropped
        // classes in the last class kept, so none keeps a class index beyond the count.
        [Fact]
        public void LoweringTheSpeciesClassCountMovesTheDroppedClassesSpeciesToTheLastClassKept()
        {
            // Control tables are loaded and the species class table added before the category is
            // made, so the new category holds a SpeciesClassControlTable for the editor to work
            // on.
            Teldevex.Heureka.DomainLayer.ProjectHandling.ControlTableManager.LoadControlTables();
            Teldevex.Heureka.DomainLayer.ProjectHandling.ControlTableManager.AddControlTable(typeof(Teldevex.Heureka.DomainLayer.Forest.SpeciesClass.SpeciesClassControlTable));
            var category = new Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory("Default", Teldevex.Heureka.BaseLayer.ConfigurationHandling.ControlCategoryType.ControlCategory, true);
            var editor = new Teldevex.Heureka.DomainLayer.Forest.SpeciesClass.SpeciesClassConfigurationEditor();
            // LoadSetting binds the editor to this category, so lowering the class count on its
            // numeric control writes into the category's table.
            editor.LoadSetting(category);
            ((System.Windows.Forms.NumericUpDown)editor.Controls.Find("numericUpDown1", true).Single()).Value = 2;

            // From the second entry on, the distinct class indexes must be exactly 0 and 1, the
            // two left for a count of 2. Any species left at index 2 or higher would add to that
            // set.
            var groups = category.GetControlTable<Teldevex.Heureka.DomainLayer.Forest.SpeciesClass.SpeciesClassControlTable>().Groups;
            Assert.Equal(new[] { 0, 1 }, groups.Skip(1).Distinct().OrderBy(g => g));
        }

        // The inventory years of the selected stands (Area.MinSelectedDate and MaxSelectedDate, which
        // AnalysisArea.MinYear and MaxYear read): the stands of a sub-area that are not selected
        // play no part.
        [Fact]
        public void AnAreasSelectedInventoryYearsLeaveOutTheUnselectedStandsOfItsSubArea()
        {
            var info = newForestDb();
            // Both areas have inventory years; the child becomes a sub-area through
            // ParentAreaGuid.
            var parent = new AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Parent", HasInventoryYears = true };
            var child = new AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Child", HasInventoryYears = true, ParentAreaGuid = parent.AreaGuid };
            // Adds a stand dated 1 June of the given year to an area and returns it.
            TreatmentUnitEntity stand(AreaEntity area, string id, int year)
            {
                var unit = new TreatmentUnitEntity { TreatmentUnitGuid = Guid.NewGuid(), Description = id, Date = DateOnly.FromDateTime(new DateTime(year, 6, 1)) };
                area.TreatmentUnits.Add(unit);
                return unit;
            }
            // Only stand 1 (2015) is selected, while the child's stands are dated 2012 and 2019. A
            // minimum of 2012 or a maximum of 2019 would show that unselected stands were counted;
            // both equal to 2015 shows that only the selected one was.
            var selected = stand(parent, "1", 2015);
            stand(child, "2", 2012);
            stand(child, "3", 2019);
            using (var db = info.CreateForestContext())
            {
                db.Areas.AddRange(parent, child);
                db.SaveChanges();
            }
            // The area is read back through ForestManager from the saved rows.
            var area = new ForestManager(info).GetArea(parent.AreaGuid, 1);

            area.SelectTreatmentUnit(selected.TreatmentUnitGuid);

            // A null date makes ?.Year null, which fails the comparison with 2015.
            Assert.Equal(2015, area.MinSelectedDate?.Year);
            Assert.Equal(2015, area.MaxSelectedDate?.Year);
        }

        // A stand without plots is all impediment, with a spruce site index of 0 to read.
        [Fact]
        public void AStandWithoutPlotsIsAllImpedimentWithASpruceSiteIndexOfZero()
        {
            // The treatment unit is made with no plots added.
            var site = new TreatmentUnit(5, 1.0, "Empty").SiteData;
            Assert.Equal(1, site.ImpedimentFraction);
            Assert.Equal(Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode.Spruce, site.SiteIndexSpecies);
            Assert.Equal(0, site.SiteIndex);
            Assert.Equal(0, site.SiteIndexPine, 6);
        }

        // A category configuration whose data row names no period is refused, not read as period 0.
        [Fact]
        public void ACategoryConfigurationRowWithoutAPeriodNumberIsRefused()
        {
            // A header row followed by two data rows; the second row's period is the text "two".
            // Record.Exception returns null when nothing is thrown, and error?.Message is then
            // null, so the test passes only if an exception is thrown whose message quotes the bad
            // value.
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "AreaLevel2;AreaLevel3;Stand;Category;Period", ";;S1;Default;2", ";;S2;Default;two" });
            var error = Record.Exception(() => Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs.CategoryConfig.ImportFromFile(file));
            File.Delete(file);
            Assert.Contains("two", error?.Message);
        }

        // A domain condition that compares a stand's value with another of its values, one a
        // double and the other an int, compares the two numbers whichever side is the int.
        [Fact]
        public void ADomainConditionComparesADoubleWithAnIntValue()
        {
            // Builds a GreaterThan condition on one ForestData property whose right side is
            // another ForestData property (ExpressionType.Variable, read as the Before result).
            // Evaluate is given the left value directly, and its lambda supplies the right-hand
            // value, here a constant.
            Teldevex.Heureka.DomainLayer.ForestDomainHandling.Condition greater(string property, string other)
            {
                var condition = new Teldevex.Heureka.DomainLayer.ForestDomainHandling.Condition(Guid.NewGuid(), typeof(ForestData).GetProperty(property), null,
                    Teldevex.Heureka.DomainLayer.ForestDomainHandling.OperatorSimple.GreaterThan, null, null);
                condition.Expression.ExpressionType = Teldevex.Heureka.DomainLayer.ForestDomainHandling.ExpressionType.Variable;
                condition.Expression.ValueProperty = new ResultProperty(typeof(ForestData).GetProperty(other), Teldevex.Heureka.DomainLayer.CommonForestModels.TreatmentUnitResultType.Before);
                return condition;
            }
            // 20.5 (a double) against 2 (an int), then 3 (an int) against 2.5 (a double): both
            // must be true, whichever side holds the int.
            Assert.True(greater("DominantHeight", "Generation").Evaluate(20.5, (p, s) => 2));
            Assert.True(greater("Generation", "DominantHeight").Evaluate(3, (p, s) => 2.5));
        }

        // A domain condition that compares a date with another date a year on: from a leap day, the
        // next year's 28 February.
        [Fact]
        public void ADomainConditionComparesADateWithALeapDayAYearOn()
        {
            // The condition is Date greater than DateOfLandUseChange with 1 added
            // (MathOperator.Addition, modifier 1).
            var condition = new Teldevex.Heureka.DomainLayer.ForestDomainHandling.Condition(Guid.NewGuid(), typeof(TreatmentUnitInfo).GetProperty("Date"), null,
                Teldevex.Heureka.DomainLayer.ForestDomainHandling.OperatorSimple.GreaterThan, null, null);
            condition.Expression.ExpressionType = Teldevex.Heureka.DomainLayer.ForestDomainHandling.ExpressionType.Variable;
            condition.Expression.ValueProperty = new ResultProperty(typeof(TreatmentUnitExternalData).GetProperty("DateOfLandUseChange"), Teldevex.Heureka.DomainLayer.CommonForestModels.TreatmentUnitResultType.Before);
            condition.Expression.PropertyOperator = Teldevex.Heureka.BaseLayer.HeurekaMath.MathOperator.Addition;
            condition.Expression.PropertyModifier = 1;
            // With the land use change on 29 February 2020, one year on is 28 February 2021. 1
            // March 2021 is later, so the first call is true; 28 February 2021 equals it and is
            // not greater, so the second is false. Had the year on been 1 March 2021, the first
            // assert would fail.
            Assert.True(condition.Evaluate(new DateTime(2021, 3, 1), (p, s) => new DateTime(2020, 2, 29)));
            Assert.False(condition.Evaluate(new DateTime(2021, 2, 28), (p, s) => new DateTime(2020, 2, 29)));
        }

        /// <summary>
        /// A class of the tests alone, giving the condition a property (Height) whose declaring
        /// type is not part of the program.
        /// </summary>
        private class Plot
        {
            public double Height { get; set; }
        }

        // A stored domain condition on a property whose type the program no longer finds loads
        // without its property.
        [Fact]
        public void AStoredDomainConditionWhosePropertyNoLongerResolvesStillLoads()
        {
            // The condition is on Plot.Height, greater than 20.0.
            var condition = new Teldevex.Heureka.DomainLayer.ForestDomainHandling.Condition(Guid.NewGuid(), typeof(Plot).GetProperty("Height"), null,
                Teldevex.Heureka.DomainLayer.ForestDomainHandling.OperatorSimple.GreaterThan, 20.0, null);
            // A BinaryFormatter round trip in memory writes the condition in serialized form and
            // reads it back.
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using var stream = new MemoryStream();
            formatter.Serialize(stream, condition);
            // The stream is rewound so Deserialize reads from the start.
            stream.Position = 0;

            var loaded = (Teldevex.Heureka.DomainLayer.ForestDomainHandling.Condition)formatter.Deserialize(stream);

            // The loaded condition has no Property but keeps its Guid, so it can still be told
            // apart.
            Assert.Null(loaded.Property);
            Assert.Equal(condition.Guid, loaded.Guid);
        }
    }
}

namespace PlanStart.Tests
{
    using System.Windows.Forms;
    using Teldevex.Heureka.BaseLayer.HeurekaForms;
    using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;

    // The forest jobs as a user runs them from the started program's main window.
    public class ForestWindowTests : ProgramHarness
    {
        // The default data beside the runner may be another run's copy (the harness copies the program's
        // only where none lies): the program's own is put there for these tests and the other put back.
        private readonly string _data = Path.Combine(Application.StartupPath, "ForestDB", "ForestDbDefaultData.db");
        /// <summary>
        /// The bytes of the default data file found beside the runner when this test class is made;
        /// Dispose writes them back.
        /// </summary>
        private readonly byte[] _otherData;

        /// <summary>
        /// The file's current bytes are read first, and File.ReadAllBytes throws if there is no
        /// file, failing construction. The copy under the base directory then overwrites it.
        /// </summary>
        public ForestWindowTests()
        {
            _otherData = File.ReadAllBytes(_data);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ForestDB", "ForestDbDefaultData.db"), _data, true);
        }

        /// <summary>
        /// The earlier bytes are put back only if the file still exists, and before the harness's
        /// own Dispose runs.
        /// </summary>
        public override void Dispose()
        {
            if (File.Exists(_data))
                File.WriteAllBytes(_data, _otherData);
            base.Dispose();
        }

        // Mono's file dialog: the editable combo box takes the file name, the button (Open, Save) confirms it.
        internal static bool answerFileDialog(string file, string button)
        {
            // Finds a visible form with a button whose text, with the & mnemonic markers removed,
            // equals the given name, such as "Save" or "Open". Returns false while no such dialog
            // is open, so callers simply try again on a later Step and move their state on only
            // when it returns true.
            var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && Find<Button>(f).Any(b => b.Text.Replace("&", "") == button));
            if (dialog == null)
                return false;
            // The name box is found as an exact ComboBox of DropDown style, excluding subclasses;
            // Single throws if the dialog has none or several.
            var name = Find<ComboBox>(dialog).Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
            name.Text = file;
            // The button click is posted to the dialog instead of being run within this Step.
            Post(dialog, () => Find<Button>(dialog).Single(b => b.Text.Replace("&", "") == button).PerformClick());
            return true;
        }

        [Fact]
        public void ToolsCreateForestDatabaseMakesAForestDatabaseWithItsLookupData()
        {
            NewProject("Create");
            string file = Path.Combine(Folder, "Created.db");
            // Mono's save dialog opens on the desktop folder and refuses a save while it is missing.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            // States: 0 before "create new" is chosen, 1 once it is chosen, 2 after Browse is
            // clicked, 3 after OK is clicked.
            int state = 0;
            Step = () =>
            {
                var select = Open<SelectDbDialog>();
                var box = MessageBox();
                var tiny = Open<CreateForestDBTinyDialog>();
                // A message box in any state is closed and that state added to Refused. Only { 1
                // }, from the disabled-OK check, may end up there, so no box may appear at all.
                if (box != null)
                {
                    Refused.Add(state);
                    Post(box, () => box.Close());
                }
                else if (tiny != null)
                    Post(tiny, () => Find<Button>(tiny).Single(b => b.DialogResult == DialogResult.Yes).PerformClick());
                else if (select != null && state == 0)
                {
                    state = 1;
                    // In state 0 the dialog's create-new option is checked; the OK check of state
                    // 1 happens on a later Step.
                    Find<RadioButton>(select).Single(r => r.Name == "_createNewDbButton").Checked = true;
                }
                else if (select != null && state == 1 && !Find<Button>(select).Single(b => b.Name == "btnOk").Enabled)
                {
                    // No file named yet: the dialog's own check keeps OK from being pressed.
                    Refused.Add(1);
                    state = 2;
                    // Browse is pressed only after the disabled OK has been seen, so the refusal
                    // is recorded once before the state moves on.
                    Post(select, () => Find<Button>(select).Single(b => b.Name == "_browseDatabaseButton").PerformClick());
                }
                // OK enables once the panel has checked the named file on its own worker; a click before is lost.
                else if (state == 2 && !answerFileDialog(file, "Save") && Find<ComboBox>(select).Any(c => c.Text == file)
                    && Find<Button>(select).Single(b => b.Name == "btnOk").Enabled)
                {
                    // Reached only on a Step where answerFileDialog found no save dialog to
                    // answer, the dialog's combo box shows the file and OK is enabled. Moving to
                    // state 3 keeps OK from being clicked twice.
                    state = 3;
                    Post(select, () => Find<Button>(select).Single(b => b.Name == "btnOk").PerformClick());
                }
                return false;
            };
            // Opens the Tools menu item; the Step lambda drives the dialogs it shows.
            Click(Menu("Tools"), "_createForestDatabaseToolStripMenuItem");
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(new[] { 1 }, Refused);
            // The created file is opened as a SQLite forest database and put to the same validity
            // check as in ForestTests.
            var info = new Teldevex.Heureka.BaseLayer.DbHandling.DBInfo(DatabaseType.ForestDb, DbProvider.SQLite, DbConnectionStringBuilder.Sqlite(file));
            Assert.True(ForestManager.IsValidForestDb(info));
            // The default data's counties come with it (the stand register import lists them).
            using var db = info.CreateForestContext();
            Assert.Equal(31, db.Counties.Count());
            Assert.Equal(21, db.Counties.Single(c => c.DirectCountyCode == 2).Region);
        }
        // Answers the program's message boxes (Yes where asked, else OK) and counts them.
        private readonly HashSet<Form> _answered = new HashSet<Form>();
        /// <summary>
        /// Returns false only when no message box is open. A box answered on an earlier Step
        /// returns true without a second click or entry, so a box that stays up across several
        /// Steps is counted once. Callers return early on true and touch nothing else in that Step.
        /// </summary>
        private bool answerMessage(List<string> messages)
        {
            var box = MessageBox();
            if (box == null)
                return false;
            if (!_answered.Add(box))
                return true;
            // box.Text is the caption of the box window.
            messages.Add(box.Text);
            var buttons = Find<Button>(box).ToList();
            // Yes is preferred where the box has it, otherwise OK; First throws if the box has
            // neither.
            Post(box, () => (buttons.FirstOrDefault(b => b.Text.Replace("&", "") == "Yes") ?? buttons.First(b => b.Text.Replace("&", "") == "OK")).PerformClick());
            return true;
        }

        [Fact]
        public void ToolsDataRemovalRemoveForestDeletesThePickedAreaOnly()
        {
            // North and South are separate areas of one stand each, in the project's own forest
            // database.
            var info = NewProject("RemoveForest").GetItem<AnalysisArea>().ForestDb;
            var north = ForestTests.addStands(info, "North");
            var south = ForestTests.addStands(info, "South");
            var messages = new List<string>();
            int state = 0;
            Step = () =>
            {
                var dialog = Open<Teldevex.Heureka.DomainLayer.Forest.UI.RemoveForestDialog>();
                // The message box is answered before the dialog is looked at, so a Step that
                // answers a box does nothing else.
                if (answerMessage(messages) || dialog == null)
                    return false;
                var remove = Find<Button>(dialog).Single(b => b.Name == "_removeButton");
                var tree = Find<TreeView>(dialog).Single();
                // State 0 waits until the tree lists both areas. Clearing the selection makes
                // Remove run with no area picked, which must produce the first message.
                if (state == 0 && tree.Nodes.Count == 2)
                {
                    // No area picked: the dialog says so and removes nothing.
                    state = 1;
                    tree.SelectedNode = null;
                    Post(dialog, () => remove.PerformClick());
                }
                else if (state == 1 && messages.Count == 1)
                {
                    // After that one message, Area North is picked and Remove clicked again. The
                    // test then waits for messages to reach 3, so this removal shows two boxes.
                    state = 2;
                    tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Area North");
                    Post(dialog, () => remove.PerformClick());
                }
                else if (state == 2 && messages.Count == 3)
                {
                    Post(dialog, () => Find<Button>(dialog).Single(b => b.Name == "_closeButton").PerformClick());
                    return true;
                }
                return false;
            };
            Click(Menu("Tools"), "_removeForestToolStripMenuItem");
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(3, messages.Count);
            using var db = info.CreateForestContext();
            // Only South's area and its one unit remain, so the removal took the picked area's
            // units with it and left the other area untouched.
            Assert.Equal(new[] { "Area South" }, db.Areas.Select(a => a.Description).ToArray());
            Assert.Equal(south, db.TreatmentUnits.Select(t => t.TreatmentUnitGuid).ToArray());
        }

        [Fact]
        public void ToolsDataRemovalRemoveStandRegisterDeletesThePickedRegister()
        {
            var info = NewProject("RemoveRegister").GetItem<AnalysisArea>().ForestDb;
            var (unit, _, kept) = ForestTests.addStandRegisters(info);
            var messages = new List<string>();
            // Delete with the register of this id picked (none: 0).
            void delete(int id)
            {
                // posted lets each delete call post its clicks once, even though Step keeps being
                // called while the dialog is open.
                bool posted = false;
                Step = () =>
                {
                    var dialog = Open<Teldevex.Heureka.DomainLayer.Forest.UI.RemoveStandRegisterDialog>();
                    // Returns early while a box is open, before the dialog shows, or once this
                    // call has posted.
                    if (answerMessage(messages) || dialog == null || posted)
                        return false;
                    var grid = Find<DataGridView>(dialog).Single();
                    // Waits until the grid lists both registers before acting.
                    if (grid.Rows.Count != 2)
                        return false;
                    posted = true;
                    // ClearSelection leaves nothing picked for id 0; for any other id, the row
                    // whose first cell converts to that id is selected.
                    grid.ClearSelection();
                    if (id > 0)
                        grid.Rows.Cast<DataGridViewRow>().Single(r => Convert.ToInt32(r.Cells[0].Value) == id).Selected = true;
                    // Delete and then, if the dialog has not closed, Close run in one posted call,
                    // so they run in that order.
                    Post(dialog, () =>
                    {
                        Find<Button>(dialog).Single(b => b.Name == "_deleteButton").PerformClick();
                        if (dialog.Visible)
                            Find<Button>(dialog).Single(b => b.Name == "_closeButton").PerformClick();
                    });
                    return false;
                };
            }
            // None picked: the dialog says so (and closes, as its Delete button is its cancel).
            delete(0);
            Click(Menu("Tools"), "_removeStandRegisterToolStripMenuItem");
            // After delete(0) the dialog showed exactly one message.
            Assert.Single(messages);
            // delete(1) replaces Step with a new lambda whose posted starts false, and the dialog
            // is opened a second time.
            delete(1);
            Click(Menu("Tools"), "_removeStandRegisterToolStripMenuItem");
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            using var db = info.CreateForestContext();
            // Register 1 and its stand object are gone and the other register's stand object
            // stays. The unit that pointed at the removed object now has no StandObjectGuid.
            Assert.Equal(new[] { 2 }, db.StandRegisters.Select(r => r.StandRegisterId).ToArray());
            Assert.Equal(new[] { kept }, db.StandObjects.Select(o => o.StandObjectGuid).ToArray());
            Assert.Null(db.TreatmentUnits.Single(t => t.TreatmentUnitGuid == unit).StandObjectGuid);
        }
        [Fact]
        public void StartPageDatabaseConnectionsSetsTheAnalysisAreasForestDatabase()
        {
            var area = NewProject("Select").GetItem<AnalysisArea>();
            // Other.db is a forest database made by CreateDatabase. NotForest.db is a result
            // database: a valid SQLite file without forest tables.
            string other = Path.Combine(Folder, "Other.db"), notForest = Path.Combine(Folder, "NotForest.db");
            using (var db = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite, DbConnectionStringBuilder.Sqlite(other)).CreateForestContext())
                db.CreateDatabase();
            using (var db = new DBInfo(DatabaseType.ResultDb, DbProvider.SQLite, DbConnectionStringBuilder.Sqlite(notForest)).CreateResultContext())
                db.Database.EnsureCreated();
            // Whether the analysis area takes each picked file as a forest database: first one that is none.
            var valid = new List<bool>();
            // The first pass picks NotForest.db; once its validity has been read, file becomes
            // Other.db for a second pass.
            string file = notForest;
            // States: 1 after the forest link is clicked, 2 after Browse, 3 after the open dialog
            // is answered, 4 after OK, 5 after the outer dialog's OK.
            int state = 0;
            Step = () =>
            {
                var dbs = Open<Teldevex.Heureka.DomainLayer.ProjectHandling.UI.SelectDatabasesDialog>();
                var select = Open<SelectDbDialog>();
                // This is checked first, so a Step that answers the open dialog does nothing else.
                if (state == 2 && answerFileDialog(file, "Open"))
                    state = 3;
                else if (select != null && state == 1)
                {
                    state = 2;
                    Find<RadioButton>(select).Single(r => r.Name == "_openExistingDatabase").Checked = true;
                    Post(select, () => Find<Button>(select).Single(b => b.Name == "_browseDatabaseButton").PerformClick());
                }
                else if (select != null && state == 3 && Find<ComboBox>(select).Any(c => c.Text == file) && Find<Button>(select).Single(b => b.Name == "btnOk").Enabled)
                {
                    state = 4;
                    Post(select, () => Find<Button>(select).Single(b => b.Name == "btnOk").PerformClick());
                }
                // The area takes the picked file once the dialog's modal loop has ended.
                else if (select == null && dbs != null && (state == 0 || state == 4 && area.ForestDb?.ConnectionString?.Contains(file) == true))
                {
                    // This branch runs in state 0 to start the first pass, or in state 4 once the
                    // area's connection string names the picked file. The validity flag is read
                    // only in the latter case.
                    if (state == 4)
                    {
                        // NotForest.db gives false and Other.db gives true, the order the final
                        // assertion expects.
                        valid.Add(area.ForestDbValid);
                        if (file == other)
                        {
                            state = 5;
                            Post(dbs, () => Find<Button>(dbs).Single(b => b.Name == "okButton").PerformClick());
                            return true;
                        }
                        // After the first pass, the second starts with Other.db and goes back to
                        // state 1 through the same link.
                        file = other;
                    }
                    state = 1;
                    // The link is clicked through clickLink, posted to the databases dialog.
                    Post(dbs, () => clickLink(Find<LinkLabel>(dbs).Single(l => l.Name == "selectForestDbLinkLabel")));
                }
                return false;
            };
            // The start page's database link on the main form opens the databases dialog.
            clickLink(Find<LinkLabel>(Form).Single(l => l.Name == "_labelDbConnections"));
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(new[] { false, true }, valid);
            // Only the connection string's Data Source is compared with the path, not the whole
            // string.
            Assert.Equal(other, new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder(area.ForestDb.ConnectionString).DataSource);
        }

        [Fact]
        public void ANewProjectHasAnActiveValidForestDomainTemplateAndTheImportedCategoryConfigurations()
        {
            var project = NewProject("Domains");
            // File › New gives the project its default template: active, its domain with the default categories.
            var template = project.GetItems<Teldevex.Heureka.DomainLayer.ForestDomainHandling.ForestDomainTemplate>().Single(t => t.Active);
            // Exactly one active template with exactly one domain; Single throws otherwise.
            Assert.True(template.ForestDomains.Single().IsValid());
            Assert.All(template.ForestDomains.Single().ControlCategoryConnections, c => Assert.NotEmpty(c.Generation2CategoriesGuids));
            var messages = new List<string>();
            // Step only answers message boxes: && false makes it return false every time.
            Step = () => answerMessage(messages) && false;
            // The domain's configuration choice lists the project's imported configurations.
            using (new Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI.ImportedCategoryConfigControl(template.ForestDomains.Single()))
                Application.DoEvents();
            Step = null;
            // Building the control and running one DoEvents pass must have shown no message box.
            Assert.Empty(messages);
            Assert.NotNull(project.GetItem<Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs.ImportedCategoryConfigs>());
        }

        [Fact]
        public void AForestDomainsCategoryConfigurationIsImportedFromFileAndPreviewedPerStand()
        {
            var project = NewProject("Configs");
            var area = project.GetItem<AnalysisArea>();
            ForestTests.addStands(area.ForestDb, "S1", "S2");
            // The root areas are added to the analysis area and each area's units are all
            // selected, so the preview has stands S1 and S2 to show.
            area.AddAreas(area.GetRootAreas());
            foreach (var stands in area.Areas)
                stands.SelectTreatmentUnits(stands.AllTreatmentUnits);
            var domain = project.GetItems<Teldevex.Heureka.DomainLayer.ForestDomainHandling.ForestDomainTemplate>().Single(t => t.Active).ForestDomains.Single();
            string category = project.GetItems<Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory>().First().Name;
            string bad = Path.Combine(Folder, "bad.csv"), good = Path.Combine(Folder, "good.csv");
            // bad.csv holds one data row and no header, so it has no Period column.
            File.WriteAllLines(bad, new[] { ";;S1;" + category });
            // good.csv gives S1 period 0 and S2 period 2.
            File.WriteAllLines(good, new[] { "AreaLevel2;AreaLevel3;Stand;Category;Period", ";;S1;" + category + ";0", ";;S2;" + category + ";2" });
            var messages = new List<string>();
            var tips = new List<string>();
            // The control is hosted in a form shown modally below, and Step waits until that form
            // is visible.
            using var control = new Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI.ImportedCategoryConfigControl(domain) { Dock = DockStyle.Fill };
            using var host = new Form();
            host.Controls.Add(control);
            void click(Control parent, string button) => Post(parent, () => Find<Button>(parent).Single(b => b.Name == button).PerformClick());
            int state = 0;
            // States: 1 import dialog asked for, 2 bad file imported, 3 good file imported, 4
            // import dialog closed, 5 preview asked for, 6 preview read and closed.
            Step = () =>
            {
                var import = Open<Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI.ImportCategoryConfigurationDialog>();
                var preview = Open<Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI.CategoryAssignmentPreviewDialog>();
                if (answerMessage(messages))
                    return false;
                if (state == 0 && host.Visible)
                {
                    state = 1;
                    click(control, "_importButton");
                }
                else if (state == 1 && import != null)
                {
                    // A file without the period column: the import says so and adds nothing.
                    state = 2;
                    // The dialog's single text box takes the file path.
                    Find<TextBox>(import).Single().Text = bad;
                    click(import, "_importButton");
                }
                else if (state == 2 && Errors.Count == 1)
                {
                    // The bad file's refusal lands in Errors, not in a message box. One entry
                    // there moves the test on to the good file.
                    state = 3;
                    Find<TextBox>(import).Single().Text = good;
                    click(import, "_importButton");
                }
                else if (state == 3 && messages.Count == 1)
                {
                    // After one message box from the good import, the import dialog is closed.
                    state = 4;
                    click(import, "_closeButton");
                }
                else if (state == 4 && import == null && Find<Button>(control).Single(b => b.Name == "_previewButton").Enabled)
                {
                    // Preview is clicked only once the import dialog has gone and the control has
                    // enabled the Preview button.
                    state = 5;
                    click(control, "_previewButton");
                }
                // The preview fills its grid on its own workers, its loader showing meanwhile.
                else if (state == 5 && preview != null && Find<DataGridView>(preview).Single(g => g.Name == "dataGridView1") is var grid
                    && grid.ColumnCount > 1 && !Find<PictureBox>(preview).Single(p => p.Name == "_loaderPictureBox").Visible)
                {
                    // One string per grid row, in the order of its first cell, built from the
                    // tooltips of cells 1 and 3.
                    foreach (DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>().OrderBy(r => r.Cells[0].Value))
                        tips.Add($"{row.Cells[0].Value}: {row.Cells[1].ToolTipText}, {row.Cells[3].ToolTipText}");
                    state = 6;
                    Post(preview, () => preview.Close());
                }
                else if (state == 6 && preview == null)
                {
                    // Closing the host ends its ShowDialog below.
                    host.Close();
                    return true;
                }
                return false;
            };
            host.ShowDialog(Form);
            Step = null;
            // Exactly one error, the bad file's. Errors is then cleared because that error was
            // expected, so later checks start from none.
            Assert.Contains("Columns missing from file", Assert.Single(Errors));
            Errors.Clear();
            var configs = project.GetItem<Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs.ImportedCategoryConfigs>().ConfigurationList;
            // Only the good file's configuration was added, with its two data rows.
            Assert.Equal(2, Assert.Single(configs).NumRows);
            // The import made the new configuration the domain's.
            Assert.Equal(configs[0].Guid, domain.ControlCategoryConfigurationGuid);
            // For S1, cell 1's tooltip names the category; for S2 it is empty. Both rows have the
            // category in cell 3.
            Assert.Equal(new[] { $"S1: {category}, {category}", $"S2: , {category}" }, tips);
        }

        // The forest domain's category connections (CategoryConnectionControl; the domain editor
        // that hosts it is not among the program's files): a new row without a category is refused, the row
        // given a second control category connects it, and the default's row is removed.
        [Fact]
        public void CategoryConnectionRowsConnectThePickedCategoryAndARowWithoutOneIsRefused()
        {
            var project = NewProject("Connect");
            var domain = project.GetItems<Teldevex.Heureka.DomainLayer.ForestDomainHandling.ForestDomainTemplate>().Single(t => t.Active).ForestDomains.Single();
            // A second control category is added to the project and told the project is loaded, so
            // the connection control can offer it.
            var thinned = new Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory("Thinned", Teldevex.Heureka.BaseLayer.ConfigurationHandling.ControlCategoryType.ControlCategory, false);
            project.AddItem(thinned);
            thinned.ProjectLoaded(project);
            using var control = new Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI.CategoryConnectionControl(domain) { Dock = DockStyle.Fill };
            using var host = new Form();
            host.Controls.Add(control);
            // The grid is found among the control's children before the host is shown.
            var grid = Find<DataGridView>(control).Single();
            var messages = new List<string>();
            Step = () =>
            {
                if (!host.Visible)
                    return false;
                // All actions run in order in one posted call, and this Step returns true after
                // posting once.
                Post(host, () =>
                {
                    Find<Button>(control).Single(b => b.Name == "_addButton").PerformClick();
                    // Validate reports through its out string: the new row without a category
                    // gives a non-empty text, kept as messages[0].
                    control.Validate(out string refused);
                    messages.Add(refused);
                    // Row 0 holds the default's connection, so row 1 is the added one. Its first
                    // cell's combo box then picks Thinned.
                    grid.CurrentCell = grid.Rows[1].Cells[0];
                    grid.BeginEdit(false);
                    ((ComboBox)grid.EditingControl).SelectedItem = thinned;
                    grid.EndEdit();
                    // With Thinned picked, Validate's text is empty; it is kept as messages[1].
                    control.Validate(out string accepted);
                    messages.Add(accepted);
                    grid.CurrentCell = grid.Rows[0].Cells[0];
                    // Removing row 0 drops the default's connection.
                    Find<Button>(control).Single(b => b.Name == "_removeButton").PerformClick();
                    host.Close();
                });
                return true;
            };
            host.ShowDialog(Form);
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.NotEmpty(messages[0]);
            Assert.Equal("", messages[1]);
            // One connection is left: Thinned's, with Thinned itself as its only generation 2
            // category.
            var connection = Assert.Single(domain.ControlCategoryConnections);
            Assert.Equal(thinned.Guid, connection.ControlCategoryGuid);
            Assert.Equal(new[] { thinned.Guid }, connection.Generation2CategoriesGuids);
        }

        // The category assignment overview (no window of the program opens it): its Manage
        // configurations renames one (an empty name not taken) and removes the other; the overview
        // refuses a preview of the default assignment and hands on the domain's file configuration.
        [Fact]
        public void ManageCategoryConfigurationsRenamesOneAndRemovesTheOther()
        {
            var project = NewProject("Manage");
            var template = project.GetItems<Teldevex.Heureka.DomainLayer.ForestDomainHandling.ForestDomainTemplate>().Single(t => t.Active);
            var configs = project.GetItem<Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs.ImportedCategoryConfigs>();
            // Two configurations, first and second, each imported from a one-row file and added to
            // the project.
            foreach (var name in new[] { "first", "second" })
            {
                string file = Path.Combine(Folder, name + ".csv");
                File.WriteAllLines(file, new[] { ";;S1;Default;0" });
                configs.AddConfig(Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs.CategoryConfig.ImportFromFile(file));
            }
            // The second configuration is kept so the test can check later that it is gone.
            var removed = configs.ConfigurationList[1];
            var messages = new List<string>();
            using var overview = new Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI.CategoryAssignmentOverviewDialog(template);
            void click(Form form, string button) => Post(form, () => Find<Button>(form).Single(b => b.Name == button).PerformClick());
            int state = 0;
            Step = () =>
            {
                var manage = Open<Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI.ManageCategoryConfigsDialog>();
                var rename = Open<TextInputDialog>();
                // grid is null whenever the manage dialog is not open.
                var grid = manage == null ? null : Find<DataGridView>(manage).Single();
                if (answerMessage(messages))
                    return false;
                // States: 1 Manage opened, 2 rename asked for, 3 renamed, 4 removal asked for, 5
                // Manage closed, 6 preview tried.
                if (state == 0 && overview.Visible)
                {
                    state = 1;
                    click(overview, "_manageConfigurationsButton");
                }
                else if (state == 1 && grid?.Rows.Count == 2)
                {
                    state = 2;
                    grid.ClearSelection();
                    // Row 0's name cell is selected, so Rename works on the first configuration.
                    grid.Rows[0].Cells[1].Selected = true;
                    click(manage, "_renameButton");
                }
                else if (state == 2 && rename != null)
                {
                    // An empty name is not taken.
                    var ok = Find<Button>(rename).Single(b => b.Text == "OK");
                    // With the name emptied, OK must be disabled; that is recorded as Refused 2,
                    // the only value allowed there.
                    Find<TextBox>(rename).Single().Text = "";
                    if (!ok.Enabled)
                        Refused.Add(2);
                    Find<TextBox>(rename).Single().Text = "North";
                    state = 3;
                    Post(rename, () => ok.PerformClick());
                }
                else if (state == 3 && rename == null)
                {
                    state = 4;
                    grid.ClearSelection();
                    // Row 1 is selected for removal; it is the configuration kept in removed.
                    grid.Rows[1].Cells[1].Selected = true;
                    click(manage, "_removeButton");
                }
                else if (state == 4 && messages.Count == 1 && grid.Rows.Count == 1)
                {
                    // The removal's message box has been answered and the grid shows one row.
                    state = 5;
                    click(manage, "_closeButton");
                }
                else if (state == 5 && manage == null)
                {
                    // The overview refuses a preview of the domain while its categories are not read from a file.
                    state = 6;
                    var rows = Find<DataGridView>(overview).Single();
                    // OnCellContentClick is protected, so it is called by reflection, as a click
                    // on column 3 of row 0 would raise it. The domain still uses the default
                    // assignment, so the overview must answer with a message.
                    Post(overview, () => typeof(DataGridView).GetMethod("OnCellContentClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(rows, new object[] { new DataGridViewCellEventArgs(3, 0) }));
                }
                else if (state == 6 && messages.Count == 2)
                {
                    // The domain's row is set to read its categories from file using the first
                    // configuration, and then OK is pressed.
                    var row = Find<DataGridView>(overview).Single().Rows[0];
                    row.Cells[1].Value = Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryAssignmentMethod.FromFile;
                    row.Cells[2].Value = configs.ConfigurationList[0].Guid;
                    click(overview, "_okButton");
                    return true;
                }
                return false;
            };
            // ShowDialog returns OK only if the overview closed through its OK button.
            Assert.Equal(DialogResult.OK, overview.ShowDialog(Form));
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(new[] { 2 }, Refused);
            Assert.Equal("Preview unavailable", messages[1]);
            // DomainData holds one entry: the domain's id, the FromFile method and the chosen
            // configuration's GUID.
            var chosen = Assert.Single(overview.DomainData);
            Assert.Equal((template.ForestDomains.Single().Id, Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryAssignmentMethod.FromFile, (Guid?)configs.ConfigurationList[0].Guid),
                (chosen.Item1, chosen.Item2, chosen.Item3));
            // The renamed configuration, North, is the only one left.
            Assert.Equal("North", Assert.Single(configs.ConfigurationList).DisplayName);
            Assert.DoesNotContain(removed, configs.ConfigurationList);
        }

        // External data › Import IPAK, and its question whether to project the new area to a later
        // date answered Yes (InteractiveAreaProjector, AreaProjectionDialog): without the legal minimum
        // final felling ages (not among the program's files) the projection stops with the model's own
        // message and makes no area; with the user's ages the next import's area is projected to a new
        // area of its stands and their plots, the original kept.
        [Fact]
        public void AnAreaProjectedToALaterDateIsANewAreaOfItsStandsAndPlots()
        {
            var project = NewProject("Projected");
            var info = project.GetItem<AnalysisArea>().ForestDb;
            string dir = Path.Combine(Folder, "ipak");
            Directory.CreateDirectory(dir);
            // ImportsTests.WriteYtor writes the import files into dir; YTOR.DAT among them is then
            // changed in place.
            ImportsTests.WriteYtor(dir);
            // Its dead birch alive: a dead tree's volume function is not among the program's files.
            string ytor = Path.Combine(dir, "YTOR.DAT");
            File.WriteAllText(ytor, File.ReadAllText(ytor).Replace("000023000012033", "000023000012003"));
            var messages = new List<string>();
            void import(string name)
            {
                // started and projected make each import call fill in and submit each dialog once.
                bool started = false, projected = false;
                Step = () =>
                {
                    var dialog = Open<Teldevex.Heureka.DomainLayer.Import.FMPP.UI.ImportFromFMPPDialog>();
                    var projection = Open<Teldevex.Heureka.DomainLayer.ProjectHandling.UI.AreaProjectionDialog>();
                    var box = MessageBox();
                    // Each box is handled once. It is kept in _answered, which this class shares
                    // with answerMessage.
                    if (box != null && _answered.Add(box))
                    {
                        // Yes and OK; keep the original area: No.
                        var text = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
                        messages.Add(text);
                        var buttons = Find<Button>(box).ToList();
                        Post(box, () => (buttons.FirstOrDefault(b => b.Text.Replace("&", "") == (text.Contains("remove the original") ? "No" : "Yes"))
                            ?? buttons.First(b => b.Text.Replace("&", "") == "OK")).PerformClick());
                    }
                    else if (projection != null && !projected)
                    {
                        projected = true;
                        // The projection goes five years from today, into an area named after the
                        // import with " in five years" added.
                        Find<DateTimePicker>(projection).Single().Value = DateTime.Today.AddYears(5);
                        Find<TextBox>(projection).Single(t => t.Name == "_areaName").Text = name + " in five years";
                        Post(projection, () => Find<Button>(projection).Single(b => b.Name == "okButton").PerformClick());
                    }
                    else if (dialog != null && !started)
                    {
                        started = true;
                        Find<TextBox>(dialog).Single(t => t.Name == "_ytorTextBox").Text = dir;
                        Find<TextBox>(dialog).Single(t => t.Name == "_descriptionTextBox").Text = name;
                        // Import is clicked and the import dialog closed in one posted call.
                        Post(dialog, () =>
                        {
                            Find<Button>(dialog).Single(b => b.Name == "_importButton").PerformClick();
                            dialog.Close();
                        });
                    }
                    return false;
                };
                // The import starts from its menu item and Step is cleared afterwards, so each
                // call to import runs one whole import.
                Click(Menu("External data"), "_importIpakToolStripMenuItem");
                Step = null;
            }
            import("Estate");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            // Without minimum final felling ages, the projection of Estate must stop with the
            // model's message.
            Assert.True(messages.Any(m => m.Contains("No minimum final felling age")), string.Join("\n", messages));
            // The default category's minimum final felling ages are set from 70 before the second
            // import.
            Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(project).GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentModelControlTable>()
                .MinFinalFellingAges = new Teldevex.Heureka.DomainLayer.Forest.SpeciesIntCollection(70);
            // Cleared so the second import's messages are checked on their own.
            messages.Clear();
            import("Forest");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.True(messages.Any(m => m.Contains("remove the original")), string.Join("\n", messages));
            using var check = info.CreateForestContext();
            var areas = check.Areas.ToList();
            // The stopped projection of Estate left no area behind.
            Assert.DoesNotContain(areas, a => a.Description == "Estate in five years");
            var units = check.TreatmentUnits.ToList();
            var cells = check.Cells.ToList();
            // The stands, and their plots, in the imported area and in the new one.
            string stands(string area)
            {
                // Counts the stands directly in the named area or in its direct sub-areas, and the
                // plots (cells) of those stands, as "stands: plots". Deeper sub-areas are not
                // counted.
                var root = areas.Single(a => a.Description == area).AreaGuid;
                var under = areas.Where(a => a.AreaGuid == root || a.ParentAreaGuid == root).Select(a => a.AreaGuid).ToList();
                var held = units.Where(t => under.Contains(t.AreaGuid)).ToList();
                return held.Count + ": " + cells.Count(c => held.Any(t => t.TreatmentUnitGuid == c.TreatmentUnitGuid));
            }
            // The imported area and its projection each have 2 stands with 3 plots in all, and the
            // original area still exists.
            Assert.Equal("2: 3", stands("Forest"));
            Assert.Equal("2: 3", stands("Forest in five years"));
        }

        // External data › Tree list: each area checked in the dialog's area tree is added to the
        // analysis area by the Add area command, which the command manager takes back.
        [Fact]
        public void AreasCheckedInTheAreaTreeAreAddedToTheAnalysisAreaAndTheLastIsUndone()
        {
            var area = NewProject("AddArea").GetItem<AnalysisArea>();
            // Area North gets two units and Area South one, so the selected counts tell the two
            // areas apart.
            ForestTests.addStands(area.ForestDb, "North", "N2");
            ForestTests.addStands(area.ForestDb, "South");
            var held = new List<string>();
            Step = () =>
            {
                var dialog = Open<Teldevex.Heureka.DomainLayer.Import.TreeList.UI.TreeListImporterDialog>();
                var tree = dialog == null ? null : Find<TreeView>(dialog).Single();
                // Waits until the importer dialog's tree lists the two areas.
                if (tree?.Nodes.Count != 2)
                    return false;
                Post(dialog, () =>
                {
                    // Checking each node adds its area. The areas then listed, with their selected
                    // unit counts, are recorded before Cancel.
                    foreach (TreeNode node in tree.Nodes)
                        node.Checked = true;
                    held.AddRange(area.Areas.Select(a => $"{a.Description}: {a.SelectedTreatmentUnitCount}"));
                    Find<Button>(dialog).Single(b => b.Text == "Cancel").PerformClick();
                });
                return true;
            };
            Click(Menu("External data"), "_treeListToolStripMenuItem");
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(new[] { "Area North: 2", "Area South: 1" }, held.OrderBy(a => a));
            var commands = Teldevex.Heureka.BaseLayer.Services.Service<Teldevex.Heureka.BaseLayer.EnvironmentHandling.IEnvironmentService>.Get().CommandManager;
            // held keeps the order in which the areas were added, so held[1] is the last one. The
            // undo description ends with its name, and undo leaves only held[0]'s area.
            Assert.EndsWith(held[1].Split(':')[0], commands.UndoDescription());
            commands.Undo();
            Assert.Equal(held[0].Split(':')[0], Assert.Single(area.Areas).Description);
        }

        // Single area choice (as in Remove forest's area tree): each chosen area replaces the one
        // before. Undo brings the earlier area back, and redo replaces it again.
        [Fact]
        public void ASingleAreaChoiceThatIsUndoneAndRedoneHoldsOnlyTheChosenArea()
        {
            var area = NewProject("RedoArea").GetItem<AnalysisArea>();
            ForestTests.addStands(area.ForestDb, "North");
            ForestTests.addStands(area.ForestDb, "South");
            var roots = area.GetRootAreas().OrderBy(a => a.Description).ToList();
            // The AddAreaCommand type is taken by name from AnalysisArea's assembly and built by
            // reflection with the analysis area, the chosen area and false.
            var command = typeof(AnalysisArea).Assembly.GetType("Teldevex.Heureka.DomainLayer.ProjectHandling.UI.AddAreaCommand");
            var commands = Teldevex.Heureka.BaseLayer.Services.Service<Teldevex.Heureka.BaseLayer.EnvironmentHandling.IEnvironmentService>.Get().CommandManager;
            // Each root is added as a separate command, in description order: North, then South.
            foreach (var chosen in roots)
                commands.ExecuteCommand((Teldevex.Heureka.BaseLayer.CommandHandling.ICommand)Activator.CreateInstance(command, area, chosen, false));
            // South replaced North, so only one area is held.
            Assert.Equal("Area South", Assert.Single(area.Areas).Description);
            // Undo brings North back, and Redo replaces it with South again.
            commands.Undo();
            Assert.Equal("Area North", Assert.Single(area.Areas).Description);
            commands.Redo();
            Assert.Equal("Area South", Assert.Single(area.Areas).Description);
        }

        // Analysis-area settings: no window of this version shows the analysis area's own settings;
        // Generate treatment programs' dialog sets its planning horizon and discount rate. A rate of
        // 0 is refused; the ones taken are the analysis area's, its simulation's and the saved project's.
        [Fact]
        public void TheTreatmentProgramsDialogSetsTheAnalysisAreasHorizonAndDiscountRate()
        {
            var project = NewProject("Settings");
            var area = project.GetItem<AnalysisArea>();
            // The legal minimum final felling ages are not among the program's files: the user's own.
            Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(project).GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentModelControlTable>()
                .MinFinalFellingAges = new SpeciesIntCollection(70);
            // One area, Block, with two stands, "1" and "2", each with Area 2 and one plot of 10
            // trees.
            using (var db = area.ForestDb.CreateForestContext())
            {
                var block = new AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Block", CreatedDate = DateTime.Now };
                foreach (var id in new[] { "1", "2" })
                {
                    var plot = new ReferenceUnitEntity { ReferenceUnitGuid = Guid.NewGuid(), PlotArea = 100f, Latitude = 63, Altitude = 300, SiteIndex = 26,
                        MeanAgeTotal = 60, Date = DateOnly.FromDateTime(new DateTime(2024, 6, 1)), CreatedDate = DateTime.Now };
                    // Ten trees per plot, with diameters 20 to 29 and heights 180 to 225 in steps
                    // of 5, all aged 60.
                    for (int i = 0; i < 10; i++)
                        plot.Trees.Add(new TreeEntity { TreeGuid = Guid.NewGuid(), SpeciesCode = 20, Diameter = 20 + i, Height = 180 + 5 * i, Age = 60, OriginalId = i });
                    db.ReferenceUnits.Add(plot);
                    block.TreatmentUnits.Add(new TreatmentUnitEntity { TreatmentUnitGuid = Guid.NewGuid(), Area = 2f, Date = plot.Date, CreatedDate = DateTime.Now,
                        Description = id, Cells = { new CellEntity { CellGuid = Guid.NewGuid(), ReferenceUnitGuid = plot.ReferenceUnitGuid, DirectCountyCode = 5 } } });
                }
                db.Areas.Add(block);
                db.SaveChanges();
            }
            // Both stands are selected; the reloaded project's count of 2 confirms it.
            area.AddAreas(area.GetRootAreas());
            area.Areas.ToList().ForEach(a => a.SelectAllTreatmentUnits());
            // A saved price list named Mill is in the project before the dialog opens.
            var prices = new Teldevex.Heureka.DomainLayer.ValueModel.UI.ProjectPricelistsEditorControl(project);
            prices.AddPricelist().Name = "Mill";
            Assert.True(prices.Save(out string saved), saved);
            var messages = new List<string>();
            int state = 0;
            Step = () =>
            {
                var select = Open<Teldevex.Heureka.DomainLayer.Forest.UI.SelectResultTypesDialog>();
                // In state 1 the Step waits until two boxes have been answered before filling the
                // dialog again.
                if (answerMessage(messages) || select == null || state == 1 && messages.Count < 2)
                    return false;
                Find<TextBox>(select).Single(t => t.Name == "_simulationNameTextBox").Text = "Settings";
                Find<NumericUpDown>(select).Single(n => n.Name == "maxPeriodsNumericUpDown").Value = 3;
                // The first pass types a discount rate of 0, which is refused; the second types 3.
                Find<TextBox>(select).Single(t => t.Name == "_discountRateTextBox").Text = state == 0 ? "0" : "3";
                Post(select, () => Find<Button>(select).Single(b => b.Name == "okButton").PerformClick());
                // state is raised before the comparison: the first pass returns false with state
                // 1, and the second returns true with state 2.
                return ++state == 2;
            };
            // The command is built with two null arguments and run directly, not from a menu.
            new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.GenerateTreatmentProgramsCommand(null, null).Do();
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            // The price list question, then the refused rate.
            Assert.Equal(2, messages.Count);
            // The rate typed as 3 is held as 0.03 on the analysis area, and the horizon as 3.
            Assert.Equal((3, 0.03), (area.PlanningHorizon, area.DiscountRate));
            var simulation = Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration.GetResultConfiguration(project).SimulationManager.StrategicSimulations.Single();
            // The strategic simulation keeps the rate as the decimal 0.03.
            Assert.Equal(0.03m, simulation.DiscountRate);
            // The project is loaded again from its file; the horizon, the rate and the two
            // selected stands come back with it.
            var loaded = Projects.LoadProject(project.FileName, true).GetItem<AnalysisArea>();
            Assert.Equal((3, 0.03, 2), (loaded.PlanningHorizon, loaded.DiscountRate, loaded.SelectedTreatmentUnitCount));
        }

        // File › Templates › Save as template, then File › New through the wizard's template start
        // (Expert Defined Simulation, the template picked, no forest import): the new project holds
        // the template's control category and price list.
        [Fact]
        public void ANewProjectFromATemplateTakesItsControlCategoriesAndPriceLists()
        {
            var north = NewProject("North");
            var thinned = new Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory("Thinned", Teldevex.Heureka.BaseLayer.ConfigurationHandling.ControlCategoryType.ControlCategory, false);
            north.AddItem(thinned);
            thinned.ProjectLoaded(north);
            var prices = new Teldevex.Heureka.DomainLayer.ValueModel.UI.ProjectPricelistsEditorControl(north);
            prices.AddPricelist().Name = "Mill";
            Assert.True(prices.Save(out string saved), saved);
            // The template path: in the test folder, with the program's template extension.
            string template = Path.Combine(Folder, "North." + Teldevex.Heureka.DomainLayer.ProjectHandling.TemplateManager.TemplateExtension);
            bool named = false;
            Step = () =>
            {
                var include = Open<Teldevex.Heureka.DomainLayer.ProjectHandling.UI.IncludePricelistsInTemplateDialog>();
                // The include-price-lists dialog is confirmed with OK. Otherwise the save dialog
                // is answered, and named keeps a later Step from answering it again.
                if (include != null)
                    Post(include, () => Find<Button>(include).Single(b => b.Text == "OK").PerformClick());
                else if (!named)
                    named = answerFileDialog(template, "Save");
                return include != null;
            };
            Click(Menu("File"), "_saveAsTemplateToolStripMenuItem");
            // busy is true from the moment a wizard click is posted until it has run. picked makes
            // the template's open dialog get answered only once.
            bool picked = false, busy = false;
            int clicks = 0;
            Step = () =>
            {
                var wizard = Open<Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard.NewProjectWizard>();
                var tiny = Open<CreateForestDBTinyDialog>();
                var box = MessageBox();
                // Each box is answered once. Ordering the buttons by "text is not No" puts No
                // first, since false sorts before true, so the question about saving North is
                // answered No.
                if (box != null && _answered.Add(box))
                    // Save North's changes? No.
                    Post(box, () => Find<Button>(box).OrderBy(b => b.Text.Replace("&", "") != "No").First().PerformClick());
                else if (tiny != null)
                    Post(tiny, () => Find<Button>(tiny).Single(b => b.DialogResult == DialogResult.Yes).PerformClick());
                else if (!picked && busy)
                    picked = answerFileDialog(template, "Open");
                else if (wizard != null && !busy)
                {
                    // The wizard's pages control tells which page is shown.
                    var pages = Find<Crownwood.DotNetMagic.Controls.WizardControl>(wizard).Single();
                    if (pages.SelectedIndex == 0)
                        Find<RadioButton>(wizard).Single(r => r.Text == "Expert Defined Simulation").Checked = true;
                    if (pages.SelectedIndex == 1)
                    {
                        Find<ComboBox>(wizard).Single(c => c.Name == "locationComboBox").Text = Folder;
                        Find<TextBox>(wizard).Single(t => t.Name == "nameTextBox").Text = "South";
                    }
                    // Finish on the last page; a wizard that stays on one page is cancelled.
                    string button = Errors.Count > 0 || ++clicks > 8 ? "Cancel" : pages.SelectedIndex == pages.WizardPages.Count - 1 ? "Finish" : "Next >";
                    // While the posted click runs, busy keeps the wizard from being handled again,
                    // and any open dialog that shows meanwhile is answered with the template.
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
            // After the wizard finishes, the new project is the active one.
            var south = (Teldevex.Heureka.DomainLayer.ProjectHandling.Project)Projects.ActiveProject;
            Assert.Equal("South", south.Name);
            Assert.Contains("Thinned", south.GetItems<Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory>().Select(c => c.Name));
            // Mill is the only price list that came over.
            Assert.Equal(new[] { "Mill" }, south.GetItems<Teldevex.Heureka.DomainLayer.ValueModel.Pricelist>().Select(p => p.Name));
        }

        /// <summary>
        /// OnLinkClicked is protected, so it is called by reflection for the link's first link
        /// area, as a click would. DoEvents then lets queued messages run.
        /// </summary>
        private static void clickLink(LinkLabel link)
        {
            typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
            Application.DoEvents();
        }

        // A domain connection to a category of another type gets no row; removing the row after it
        // removes that row's own connection and keeps the other.
        [Fact]
        public void RemovingACategoryConnectionRowKeepsTheConnectionThatHasNoRow()
        {
            var project = NewProject("Rows");
            var domain = project.GetItems<Teldevex.Heureka.DomainLayer.ForestDomainHandling.ForestDomainTemplate>().Single(t => t.Active).ForestDomains.Single();
            // A category of type DomainSettingsCategory, which the connection grid shows no row
            // for.
            var setting = new Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory("Setting", Teldevex.Heureka.BaseLayer.ConfigurationHandling.ControlCategoryType.DomainSettingsCategory, false);
            project.AddItem(setting);
            setting.ProjectLoaded(project);
            // Its connection is put first in the domain's list, before the default's, so list
            // index 0 is not grid row 0.
            var hidden = new Teldevex.Heureka.DomainLayer.ForestDomainHandling.ControlCategoryConnection(setting, domain, new List<Guid>());
            domain.ControlCategoryConnections.Insert(0, hidden);
            using var control = new Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI.CategoryConnectionControl(domain) { Dock = DockStyle.Fill };
            using var host = new Form();
            host.Controls.Add(control);
            var grid = Find<DataGridView>(control).Single();
            int rows = -1;
            Step = () =>
            {
                if (!host.Visible)
                    return false;
                Post(host, () =>
                {
                    // The row count is read before the removal. With two connections, one of them
                    // hidden, the grid has 1 row.
                    rows = grid.Rows.Count;
                    grid.CurrentCell = grid.Rows[0].Cells[0];
                    Find<Button>(control).Single(b => b.Name == "_removeButton").PerformClick();
                    host.Close();
                });
                return true;
            };
            host.ShowDialog(Form);
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            // After the removal the domain has 1 connection, equal to the 1 row counted before, so
            // the hidden connection had no row.
            Assert.Equal(domain.ControlCategoryConnections.Count, rows);
            Assert.Same(hidden, Assert.Single(domain.ControlCategoryConnections));
        }
    }

    // The forest jobs of the extended main window's Data management menu.
    public class ForestDataManagementTests : ProgramHarness
    {
        /// <summary>
        /// The harness is given ExtendedMainForm to start as the main window.
        /// </summary>
        public ForestDataManagementTests() : base(() => new Teldevex.Heureka.ApplicationLayer.Common.ExtendedMainForm())
        {
        }

        /// <summary>
        /// The Data management item of the first visible menu strip, found by name.
        /// </summary>
        private ToolStripMenuItem dataManagement() =>
            Find<MenuStrip>(Form).First(m => m.Visible).Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "dataManagementToolStripMenuItem");

        // Answers the program's message boxes (Yes where asked, else OK) and counts them.
        private readonly HashSet<Form> _answered = new HashSet<Form>();
        private bool answerMessage(List<string> messages)
        {
            var box = MessageBox();
            if (box == null)
                return false;
            // A box already answered is neither clicked nor counted again, but it still makes the
            // caller skip that Step.
            if (_answered.Add(box))
            {
                messages.Add(box.Text);
                var buttons = Find<Button>(box).ToList();
                Post(box, () => (buttons.FirstOrDefault(b => b.Text.Replace("&", "") == "Yes") ?? buttons.First(b => b.Text.Replace("&", "") == "OK")).PerformClick());
            }
            return true;
        }

        // Data management › Remove database.
        [Fact]
        public void RemoveDatabaseDropsThePickedDatabaseAndRefusesWhenNoneIsPicked()
        {
            NewProject("Remove");
            // A forest database file in the test folder, for the dialog to remove.
            string file = Path.Combine(Folder, "Removed.db");
            using (var db = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite, DbConnectionStringBuilder.Sqlite(file)).CreateForestContext())
                db.CreateDatabase();
            var messages = new List<string>();
            // States: 1 Remove tried with nothing picked, 2 Select clicked, 3 Browse clicked, 4
            // open dialog answered, 5 OK clicked, 6 Remove clicked on the picked database.
            int state = 0;
            void click(Form form, string button) => Post(form, () => Find<Button>(form).Single(b => b.Name == button).PerformClick());
            Step = () =>
            {
                var select = Open<SelectDbDialog>();
                var dialog = Open<Teldevex.Heureka.DomainLayer.Forest.UI.RemoveDatabaseDialog>();
                if (answerMessage(messages) || dialog == null)
                    return false;
                if (state == 0)
                {
                    // Nothing picked: the connection is refused and nothing removed.
                    state = 1;
                    click(dialog, "_removeButton");
                }
                else if (state == 1 && messages.Count == 1)
                {
                    state = 2;
                    click(dialog, "_selectButton");
                }
                else if (state == 2 && select != null)
                {
                    state = 3;
                    Find<RadioButton>(select).Single(r => r.Name == "_openExistingDatabase").Checked = true;
                    click(select, "_browseDatabaseButton");
                }
                else if (state == 3 && ForestWindowTests.answerFileDialog(file, "Open"))
                    state = 4;
                else if (state == 4 && select != null && Find<ComboBox>(select).Any(c => c.Text == file) && Find<Button>(select).Single(b => b.Name == "btnOk").Enabled)
                {
                    state = 5;
                    click(select, "btnOk");
                }
                else if (state == 5 && select == null)
                {
                    // Remove is clicked once the select dialog has closed; two more boxes, 3 in
                    // all, must follow before Close.
                    state = 6;
                    click(dialog, "_removeButton");
                }
                else if (state == 6 && messages.Count == 3)
                {
                    click(dialog, "_closeButton");
                    return true;
                }
                return false;
            };
            Click(dataManagement(), "_removeDatabaseToolStripMenuItem");
            Step = null;
            // The remover drops the database on its own worker.
            for (int i = 0; i < 100 && File.Exists(file); i++)
                System.Threading.Thread.Sleep(100);
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(3, messages.Count);
            // The file must be gone within the ten seconds polled (100 tries of 100 ms).
            Assert.False(File.Exists(file));
        }

        // Data management › Register tree data (a tab page of its own), with no listener of the
        // window's RefreshProjectArea, as ExtendedStart runs it.
        [Fact]
        public void RegisterTreeDataSavesAPlotWithItsTreesAndCopiesItAndItsUnit()
        {
            var project = NewProject("Register");
            var info = project.GetItem<AnalysisArea>().ForestDb;
            var messages = new List<string>();
            // The tab page is opened by its menu item. It is not modal, so the loop below keeps
            // messages running until the last state.
            Click(dataManagement(), "_registerTreedataToolStripMenuItem");
            // The registration page, found on the main form once it is open.
            var page = Find<Teldevex.Heureka.DomainLayer.Import.UI.TreeRegistrationControl>(Form).Single();
            // Finds a control of the page by name; Single throws unless there is exactly one.
            T named<T>(string name) where T : Control => Find<T>(page).Single(c => c.Name == name);
            // Mono keeps an exception of a posted call to itself: it is taken as an error here.
            void click(string button) => Post(page, () => { try { named<Button>(button).PerformClick(); } catch (Exception e) { Errors.Add(e.ToString()); } });
            // States 0 to 12, one action each; reaching 12 ends the loop below.
            int state = 0;
            Step = () =>
            {
                var area = Open<Teldevex.Heureka.DomainLayer.Import.UI.AreaCreatorControl>();
                var name = Open<TextInputDialog>();
                var copy = Open<Teldevex.Heureka.DomainLayer.Import.UI.CopyPlotDialog>();
                var copyUnit = Open<Teldevex.Heureka.DomainLayer.Import.UI.CopyAreaDialog>();
                if (answerMessage(messages))
                    return false;
                if (state == 0)
                {
                    state = 1;
                    click("_createAreaNodeButton");
                }
                else if (state == 1 && area != null)
                {
                    state = 2;
                    Find<TextBox>(area).Single(t => t.Name == "descriptionTextBox").Text = "Registered";
                    Post(area, () => Find<Button>(area).Single(b => b.Name == "okButton").PerformClick());
                }
                else if (state == 2 && area == null && named<ComboBox>("_areaNodeComboBox").Text == "Registered")
                {
                    state = 3;
                    click("_createTreatmentUnitButton");
                }
                else if (state == 3 && name != null)
                {
                    // An empty name is not taken.
                    var ok = Find<Button>(name).Single(b => b.Text == "OK");
                    // The name box opens empty, so a disabled OK records Refused 3.
                    if (!ok.Enabled)
                        Refused.Add(3);
                    Find<TextBox>(name).Single().Text = "Unit 1";
                    state = 4;
                    Post(name, () => ok.PerformClick());
                }
                else if (state == 4 && name == null && named<ComboBox>("_treatmentUnitComboBox").Text == "Unit 1")
                {
                    state = 5;
                    named<TextBox>("_plotDescriptionTextBox").Text = "Plot 1";
                    named<NumEdit>("_areaNumEdit").Text = "100";
                    named<NumEdit>("_latitudeNumEdit").Text = "40";
                    named<NumEdit>("_altitudeNumEdit").Text = "150";
                    named<NumEdit>("_siteIndexNumEdit").Text = "24";
                    // The plot is a tree plot, so its trees are typed into the grid below.
                    named<EnumComboBox>("_plotTypeEnumComboBox").SelectedValue = PlotTypes.Trees;
                    // Each tree typed into the grid's new row as a user does: origin, species and
                    // type picked from their lists (the origin first), the breeding ticked, the
                    // numbers typed.
                    var grid = Find<DataGridView>(page).Single();
                    // Each array is indexed by grid column: 0 species, 1 type, 2 origin, 3 the
                    // breeding tick, and 4 to 7 numbers, of which column 4 is read back as the
                    // diameter. The first tree is a natural spruce of 250, the second a sown, bred
                    // pine of 180.
                    foreach (var tree in new[] { new object[] { SpeciesCode.PiceaAbies, TreeType.Tree, TreeOrigin.Natural, false, 250, 20, 1, 60 },
                        new object[] { SpeciesCode.PinusSylvestris, TreeType.Tree, TreeOrigin.Sown, true, 180, 16, 1, 55 } })
                    {
                        int row = grid.NewRowIndex;
                        // Column 2, the origin, is filled in before the species and the type.
                        foreach (int column in new[] { 2, 0, 1, 3, 4, 5, 6, 7 })
                        {
                            grid.CurrentCell = grid[column, row];
                            grid.BeginEdit(true);
                            // A combo box editor takes the value as SelectedItem and a text editor
                            // as text. A cell with no editing control, such as the check box, gets
                            // its formatted value set directly.
                            if (grid.EditingControl is ComboBox list)
                                list.SelectedItem = tree[column];
                            else if (grid.EditingControl != null)
                                grid.EditingControl.Text = tree[column].ToString();
                            else
                                ((IDataGridViewEditingCell)grid.CurrentCell).EditingCellFormattedValue = tree[column];
                            // Marking the cell dirty before EndEdit makes the grid commit the
                            // value.
                            grid.NotifyCurrentCellDirty(true);
                            grid.EndEdit();
                        }
                    }
                    // A latitude south of the country: the plot is refused.
                    click("_saveButton");
                }
                else if (state == 5 && messages.Count == 1)
                {
                    // With latitude 60 the plot can be saved.
                    state = 6;
                    named<NumEdit>("_latitudeNumEdit").Text = "60";
                    click("_saveButton");
                }
                else if (state == 6 && named<ComboBox>("_plotComboBox").Text == "Plot 1")
                {
                    state = 7;
                    click("_copyButton");
                }
                else if (state == 7 && copy != null)
                {
                    state = 8;
                    Find<TextBox>(copy).Single(t => t.Name == "_nameTextBox").Text = "Plot 2";
                    Post(copy, () => Find<Button>(copy).Single(b => b.Name == "_okButton").PerformClick());
                }
                else if (state == 8 && copy == null && named<ComboBox>("_plotComboBox").Text == "Plot 2")
                {
                    state = 9;
                    click("_copyTreatmentUnitButton");
                }
                else if (state == 9 && copyUnit != null)
                {
                    // An empty name: the dialog says so and stays open.
                    state = 10;
                    // An empty name for the unit copy must bring a second box and leave the dialog
                    // open.
                    Find<TextBox>(copyUnit).Single(t => t.Name == "_nameTextBox").Text = "";
                    Post(copyUnit, () => Find<Button>(copyUnit).Single(b => b.Name == "_okButton").PerformClick());
                }
                else if (state == 10 && messages.Count == 2 && copyUnit != null)
                {
                    state = 11;
                    Find<TextBox>(copyUnit).Single(t => t.Name == "_nameTextBox").Text = "Unit 2";
                    Post(copyUnit, () => Find<Button>(copyUnit).Single(b => b.Name == "_okButton").PerformClick());
                }
                else if (state == 11 && copyUnit == null && named<ComboBox>("_treatmentUnitComboBox").Text == "Unit 2")
                {
                    state = 12;
                    return true;
                }
                return false;
            };
            // Messages are pumped every 20 ms until state 12, for at most two minutes, since no
            // modal loop runs here.
            for (var until = DateTime.Now.AddMinutes(2); state < 12 && DateTime.Now < until;)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            // The disabled OK for the empty unit name is the only refusal. The two boxes are the
            // latitude's and the empty copy name's.
            Assert.Equal(new[] { 3 }, Refused);
            Assert.Equal(2, messages.Count);
            using var db = info.CreateForestContext();
            var unit = db.TreatmentUnits.Single(t => t.Description == "Unit 1");
            var copied = db.TreatmentUnits.Single(t => t.Description == "Unit 2");
            // The copy stays in the original unit's area and has both plots.
            Assert.Equal(unit.AreaGuid, copied.AreaGuid);
            Assert.Equal(new[] { "Plot 1", "Plot 2" }, db.Cells.Where(c => c.TreatmentUnitGuid == copied.TreatmentUnitGuid).Select(c => c.Description).OrderBy(d => d).ToArray());
            // The area made on the page records manual import as its source.
            Assert.Equal((int)Teldevex.Heureka.DomainLayer.Import.ImportSourceType.Manual, db.Areas.Single(a => a.AreaGuid == unit.AreaGuid).ImportSource);
            var plots = db.Cells.Include(c => c.ReferenceUnit).ThenInclude(r => r.Trees).Where(c => c.TreatmentUnitGuid == unit.TreatmentUnitGuid).OrderBy(c => c.Description).ToList();
            Assert.Equal(new[] { "Plot 1", "Plot 2" }, plots.Select(c => c.Description).ToArray());
            Assert.All(plots, p => Assert.Equal(60f, p.ReferenceUnit.Latitude));
            // Each plot's trees, ordered by OriginalId, are a natural spruce of 250 and a sown
            // pine of 180. The breeding tick adds Breeded to Sown as a flag combination.
            Assert.All(plots, p => Assert.Equal(new[] { ((int)SpeciesCode.PiceaAbies, (int?)TreeOrigin.Natural, (double?)250), ((int)SpeciesCode.PinusSylvestris, (int?)(TreeOrigin.Sown | TreeOrigin.Breeded), (double?)180) },
                p.ReferenceUnit.Trees.OrderBy(t => t.OriginalId).Select(t => (t.SpeciesCode, t.TreeOrigin, t.Diameter)).ToArray()));
        }

        [Fact]
        public void RetentionPatchLinksAreWrittenToThePatchAndBadRowsAreListed()
        {
            var info = NewProject("Retention").GetItem<AnalysisArea>().ForestDb;
            var units = ForestTests.addStands(info, "A", "B", "C", "D");
            string file = Path.Combine(Folder, "links.txt");
            // Rows: A;B and A;C both link patch A; X names no stand; D;D links a stand to itself;
            // A;B;D has three fields.
            File.WriteAllLines(file, new[] { "A;B", "A;C", "X;B", "D;D", "A;B;D" });
            var messages = new List<string>();
            Step = () =>
            {
                var dialog = Open<Teldevex.Heureka.DomainLayer.Forest.UI.RetentionPatchLinkageImporterDialog>();
                var box = MessageBox();
                // The report box's text is read from its private msgbox_text field before the box
                // is closed.
                if (box != null)
                {
                    messages.Add((string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
                    Post(box, () => box.Close());
                    return true;
                }
                // The importer dialog's Import button, or null while the dialog is closed.
                var import = dialog == null ? null : Find<Button>(dialog).Single(b => b.Name == "_importButton");
                if (import != null && messages.Count == 0)
                {
                    // A path that names no file: Import stays off.
                    Find<TextBox>(dialog).Single().Text = file + ".none";
                    if (!import.Enabled)
                        Refused.Add(0);
                    Find<TextBox>(dialog).Single().Text = file;
                    // Adding null makes messages.Count 1, so this setup runs once and the report
                    // read later lands at messages[1].
                    messages.Add(null);
                    Post(dialog, () => import.PerformClick());
                }
                return false;
            };
            Click(dataManagement(), "_retentionPatchToolStripMenuItem");
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(new[] { 0 }, Refused);
            // Rows 3, 4 and 5 are each listed by number with the reason they were not taken.
            Assert.Contains("Row 3: Stand with id X could not be found", messages[1]);
            Assert.Contains("Row 4: Parent and child can not be the same", messages[1]);
            Assert.Contains("Row 5: Incorrect format", messages[1]);
            // Only A is linked, to C, so row 2 (A;C) decides its value. B, C and D are set aside
            // within nothing.
            Assert.Equal(new Guid?[] { units[2], null, null, null }, units.Select(u => ForestTests.setAsideWithin(info, u)).ToArray());
        }
    }
}
