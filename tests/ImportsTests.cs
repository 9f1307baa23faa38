using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.Import.ClimateScenario;
using Teldevex.Heureka.DomainLayer.Import.TreeList;
using Teldevex.Heureka.DomainLayer.Import;
using Teldevex.Heureka.DomainLayer.Import.GIS.Map;
using Teldevex.Heureka.DomainLayer.Import.KNN;
using Teldevex.Heureka.DomainLayer.Import.StandRegister;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.XML;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Xunit;

namespace PlanStart.Tests
{
    /// <summary>
    /// The import parts (XML, climate scenario, FMPP, stand register, GIS, tree list, imputation), each job through the importer that its
    /// dialog runs. Input files lie in tests/Imports.
    /// </summary>
    public class ImportsTests
    {
        static readonly string Bin = Path.GetDirectoryName(typeof(ImportsTests).Assembly.Location);
        internal static readonly string Data = Path.GetFullPath(Path.Combine(Bin, "..", "..", "..", "Imports"));

        /// <summary>
        /// XMLValidator finds its schema under the current folder (XML\Schemas, where the build puts it
        /// beside the program); the folder is the program's only while the validator is made.
        /// </summary>
        static XMLValidator Validator()
        {
            var cwd = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = Bin;
                return new XMLValidator();
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        /// <summary>A SQLite forest database as the program creates it.</summary>
        internal static DBInfo NewForestDb()
        {
            var info = new DBInfo(DatabaseType.ForestDb, DbProvider.SQLite,
                DbConnectionStringBuilder.Sqlite(Path.Combine(Path.GetTempPath(), $"planstart-imports-{Guid.NewGuid():N}.db")));
            using (var db = info.CreateForestContext()) db.CreateDatabaseAsync().Wait();
            return info;
        }

        [Fact]
        public void StandRegisterXml_ValidatesAgainstTheShippedSchema_AndAnUnknownCodeFails()
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(Data, "standregister.xml"));
            Validator().Validate(doc);

            var bad = new XmlDocument();
            bad.LoadXml(doc.OuterXml.Replace("<treeLayer>dom</treeLayer>", "<treeLayer>top</treeLayer>"));
            Assert.Throws<ApplicationException>(() => Validator().Validate(bad));
        }

        /// <summary>
        /// An SS 637009 file's compartments become rows of their own species shares: compartment 2,
        /// of spruce alone after compartment 1 of pine and spruce, is all spruce.
        /// </summary>
        [Fact]
        public void StandRegisterXml_EachCompartmentsRowHasItsOwnSpeciesShares()
        {
            // The layer table as the importer fills it from a forest database (with its LayerNo).
            var target = new dsForest();
            using (var db = DBFactory.GetDB(NewForestDb()))
            {
                db.Open();
                db.BuildDbAdapter(null, "SELECT * FROM STANDOBJECTLAYER WHERE 1 = 0").Fill(target);
            }
            var rows = new StandRegisterXMLParser(target).CreateImportFormat(Path.Combine(Data, "standregister.xml")).Select(r => r.Item2.Split(';'));
            var stand = rows.Single(r => r[(int)StandRegisterImportFileFieldV3.StandId] == "2");
            Func<StandRegisterImportFileFieldV3, double> share = f => double.Parse(stand[(int)f], System.Globalization.CultureInfo.InvariantCulture);
            Assert.Equal(0, share(StandRegisterImportFileFieldV3.ProportionPine));
            Assert.Equal(1, share(StandRegisterImportFileFieldV3.ProportionSpruce), 6);
        }

        /// <summary>
        /// A basal area given in m2 per m2 is read per hectare, as the register holds it: 0.0016 m2/m2
        /// is 16 m2/ha.
        /// </summary>
        [Fact]
        public void StandRegisterXml_BasalAreaInSquareMetresPerSquareMetreIsReadPerHectare()
        {
            var target = new dsForest();
            using (var db = DBFactory.GetDB(NewForestDb()))
            {
                db.Open();
                db.BuildDbAdapter(null, "SELECT * FROM STANDOBJECTLAYER WHERE 1 = 0").Fill(target);
            }
            var file = Path.Combine(Path.GetTempPath(), $"planstart-imports-{Guid.NewGuid():N}.xml");
            File.WriteAllText(file, File.ReadAllText(Path.Combine(Data, "standregister.xml"))
                .Replace("<result uom=\"m2ha\">16</result>", "<result uom=\"m2m2\">0.0016</result>"));
            var stand = new StandRegisterXMLParser(target).CreateImportFormat(file).Select(r => r.Item2.Split(';'))
                .Single(r => r[(int)StandRegisterImportFileFieldV3.StandId] == "2");
            Assert.Equal(16, double.Parse(stand[(int)StandRegisterImportFileFieldV3.BasalArea], System.Globalization.CultureInfo.InvariantCulture), 3);
        }

        /// <summary>
        /// kNN estimates become stand register rows whose every column names a register field; a
        /// row without an area is left out.
        /// </summary>
        [Fact]
        public void KNN_StandsBecomeStandRegisterRows_AndAStandWithoutAreaIsRejected()
        {
            var reader = new KNNReader();
            var rows = reader.Read(Path.Combine(Data, "knn.csv"), "kNN 2019");

            Assert.Equal(3, rows.Count);
            Assert.Single(reader.RejectedRows);
            var header = rows[0].Split(';');
            Assert.All(StandRegisterColumnMapper.GetColumnMappings(header).ColumnMappings, m => Assert.True(m.HasValue));

            var stand = rows[1].Split(';');
            Func<StandRegisterImportFileFieldV3, string> cell = f => stand[(int)f];
            Assert.Equal("kNN 2019", cell(StandRegisterImportFileFieldV3.AreaLevel2));
            Assert.Equal("101", cell(StandRegisterImportFileFieldV3.StandId));
            Assert.Equal("3.5", cell(StandRegisterImportFileFieldV3.TotalArea));
            Assert.Equal("16.5", cell(StandRegisterImportFileFieldV3.MeanHeight));
            Assert.Equal("24", cell(StandRegisterImportFileFieldV3.SIS));
            Assert.Equal(120.0 / 180.0, double.Parse(cell(StandRegisterImportFileFieldV3.ProportionPine), System.Globalization.CultureInfo.InvariantCulture), 6);
            Assert.Equal("0", cell(StandRegisterImportFileFieldV3.ProportionContorta));
        }

        /// <summary>
        /// The map job's first step (ImportFromMap's OK): two 600 pixel road map images of 10 m
        /// pixels side by side give three columns and two rows of 512 pixel tiles on level 1 (the
        /// last ones partial) and two tiles on level 2, each with its world file; an image without
        /// a world file is not read.
        /// </summary>
        [Fact]
        public void MapPyramid_TilesAndWorldFilesOnEachLevel()
        {
            var dir = Path.Combine(Path.GetTempPath(), "pyramid" + Guid.NewGuid().ToString("N"));
            var source = Path.Combine(dir, "maps");
            var pyramid = Path.Combine(dir, "pyramid");
            Directory.CreateDirectory(source);
            try
            {
                foreach (var name in new[] { "west", "east", "stray" })
                {
                    using (var image = new Bitmap(600, 600))
                    {
                        using (var g = Graphics.FromImage(image))
                            g.Clear(name == "west" ? Color.Red : Color.Blue);
                        image.Save(Path.Combine(source, name + ".tif"), ImageFormat.Tiff);
                    }
                }
                File.WriteAllLines(Path.Combine(source, "west.tfw"), new[] { "10", "0", "0", "-10", "600000", "6700000" });
                File.WriteAllLines(Path.Combine(source, "east.tfw"), new[] { "10", "0", "0", "-10", "606000", "6700000" });

                new GisMapCreatePyramid(source, pyramid, null).Create();

                Assert.Equal(new[] { "1_0_0.tif", "1_0_1.tif", "1_0_2.tif", "1_1_0.tif", "1_1_1.tif", "1_1_2.tif" }, Directory.GetFiles(Path.Combine(pyramid, "001"), "*.tif").Select(Path.GetFileName).OrderBy(f => f));
                Assert.Equal(new[] { "2_0_0.tif", "2_0_1.tif" }, Directory.GetFiles(Path.Combine(pyramid, "002"), "*.tif").Select(Path.GetFileName).OrderBy(f => f));
                var world = File.ReadAllLines(Path.Combine(pyramid, "001", "1_0_1.tfw")).Select(l => double.Parse(l.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                Assert.Equal(new[] { 10.0, 0, 0, -10, 605120, 6700000, 512, 512 }, world);
                Assert.Equal("20", File.ReadAllLines(Path.Combine(pyramid, "002", "2_0_0.tfw"))[0]);
                using (var tile = new Bitmap(Path.Combine(pyramid, "001", "1_0_0.tif")))
                {
                    Assert.Equal(512, tile.Width);
                    Assert.Equal(Color.Red.ToArgb(), tile.GetPixel(0, 0).ToArgb());
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// The map job's first step on one 2100 by 100 pixel image: a row of five level 1 tiles, whose
        /// last cell holds a tile also on levels 2 and 3, and no level above the third.
        /// </summary>
        [Fact]
        public void MapPyramid_ARowOfFiveTilesGivesThreeLevels()
        {
            var dir = Path.Combine(Path.GetTempPath(), "pyramid" + Guid.NewGuid().ToString("N"));
            var source = Path.Combine(dir, "maps");
            var pyramid = Path.Combine(dir, "pyramid");
            Directory.CreateDirectory(source);
            try
            {
                using (var image = new Bitmap(2100, 100))
                    image.Save(Path.Combine(source, "strip.tif"), ImageFormat.Tiff);
                File.WriteAllLines(Path.Combine(source, "strip.tfw"), new[] { "10", "0", "0", "-10", "600000", "6700000" });

                new GisMapCreatePyramid(source, pyramid, null).Create();

                Assert.Equal(new[] { 5, 3, 2 }, Directory.GetDirectories(pyramid).OrderBy(d => d).Select(d => Directory.GetFiles(d, "*.tif").Length));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Trial series (the tree list job's revision and tree files, read by header name): each
        /// revision of a stand becomes a TrialSerieRevision row on its treatment unit, each tree line
        /// a TrialSerieTree row of its revision and plot; a tree of a revision the file lacks and a
        /// file without a StandId column are refused.
        /// </summary>
        [Fact]
        public void TrialSeries_RevisionsAndTreesByHeader_AndUnknownRevisionOrMissingColumnRefused()
        {
            var dir = Path.Combine(Path.GetTempPath(), "trial" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var revisions = Path.Combine(dir, "revisions.txt");
                var trees = Path.Combine(dir, "trees.txt");
                File.WriteAllLines(revisions, new[] { "StandId;Revision;Date;Note", "S1;1;2019-05-01;x", "", "S1;2;2024-05-01;y" });
                File.WriteAllLines(trees, new[] { "PlotId\tStandId\tRevision\tTreeId\tIsDead\tHarvestProportion", "P1\tS1\t1\t7\t0\t0", "P1\tS1\t2\t7\tyes\t0,5" });
                var stand = Guid.NewGuid();
                var plot = Guid.NewGuid();
                var ds = new dsForest();
                var unit = ds.TreatmentUnit.NewTreatmentUnitRow();
                unit.TreatmentUnitGUID = stand;
                ds.TreatmentUnit.AddTreatmentUnitRow(unit);
                var referenceUnit = ds.ReferenceUnit.NewReferenceUnitRow();
                referenceUnit.ReferenceUnitGUID = plot;
                ds.ReferenceUnit.AddReferenceUnitRow(referenceUnit);
                Func<object, string, object[], object> call = (o, m, a) =>
                {
                    try { return o.GetType().GetMethod(m, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, a); }
                    catch (TargetInvocationException e) { throw e.InnerException; }
                };

                var args = new object[] { revisions, new Dictionary<string, Guid> { { "S1", stand } }, null };
                Assert.False((bool)call(new TrialSerieRevisionImporter(ds, null), "ImportFile", args));
                var revisionDict = (Dictionary<string, Guid>)args[2];
                var plots = new Dictionary<string, Guid> { { "S1|P1", plot } };
                Assert.False((bool)call(new TrialSerieTreeImporter(ds, null), "ImportFile", new object[] { trees, revisionDict, plots }));

                Assert.Equal(new[] { 1, 2 }, ds.TrialSerieRevision.Select(r => r.RevisionNumber));
                Assert.All(ds.TrialSerieRevision, r => Assert.Equal(stand, r.TreatmentUnitGuid));
                Assert.Equal(new DateTime(2024, 5, 1), ds.TrialSerieRevision[1].RevisionDate);
                var dead = ds.TrialSerieTree.Single(t => t.IsDead);
                Assert.Equal(ds.TrialSerieRevision[1].TrialSerieGuid, dead.TrialSerieGuid);
                Assert.Equal(plot, dead.ReferenceUnitGUID);
                Assert.Equal(0.5, dead.HarvestProportion);
                Assert.Equal(7, dead.TreeId);

                File.AppendAllLines(trees, new[] { "P1\tS1\t3\t8\t0\t0" });
                Assert.Throws<FormatException>(() => call(new TrialSerieTreeImporter(ds, null), "ImportFile", new object[] { trees, revisionDict, plots }));
                File.WriteAllLines(trees, new[] { "PlotId;Revision", "P1;1" });
                Assert.Throws<Teldevex.Heureka.HeurekaIOErrorException>(() => call(new TrialSerieTreeImporter(ds, null), "ImportFile", new object[] { trees, revisionDict, plots }));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Climate scenario import (ImportDialog's OK): a header, then one SCENARIOCELL row a run of
        /// equal cell ids and one SCENARIOBIOMASSEFFECT row a line, in a SQLite forest database the
        /// program creates; twelve columns make a version 2 scenario. A line whose species is no
        /// number stops the import and nothing of it is written.
        /// </summary>
        [Fact]
        public void ClimateScenario_CellsAndEffectsInOneTransaction_AndABadLineWritesNothing()
        {
            var info = NewForestDb();
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(file, new[]
                {
                    "CellId;North;East;TSChangeFactor;Species;SoilMoisture;a;b;c;aCo2;bCo2;cCo2",
                    "1;6700000;1500000;1,1;1;2;0,5;0,1;0,01;1;2;3",
                    "1;6700000;1500000;1,1;2;2;0,6;0,2;0,02;1;2;3",
                    "2;6710000;1510000;1,2;1;3;0,7;0,3;0,03;1;2;3",
                });
                new ScenarioImporter().Import(file, info, "RCP 4.5");

                File.WriteAllLines(file, new[] { "3;6720000;1520000;1,3;pine;2;0,5;0,1;0,01" });
                Assert.Throws<Teldevex.Heureka.HeurekaIOErrorException>(() => new ScenarioImporter().Import(file, info, "broken"));

                using (var db = info.CreateForestContext())
                {
                    var scenario = db.Scenarios.Single();
                    Assert.Equal(("RCP 4.5", (int?)2), (scenario.Description, scenario.Version));
                    Assert.Equal(new double?[] { 1.1, 1.2 }, db.ScenarioCells.Where(c => c.ScenarioGuid == scenario.ScenarioGuid).Select(c => c.TSChangeFactor).ToList().OrderBy(t => t));
                    var first = db.ScenarioCells.Single(c => c.TSChangeFactor == 1.1).ScenarioCellGuid;
                    Assert.Equal(new[] { 1, 2 }, db.ScenarioBiomassEffects.Where(e => e.ScenarioCellGuid == first).Select(e => e.Species).ToList().OrderBy(x => x));
                    Assert.Equal(3, db.ScenarioBiomassEffects.Count());
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// A YTOR.DAT plot line: zeros with the fields of these (start, text) set.
        /// </summary>
        static string Ytor(params (int, string)[] fields)
        {
            var line = new string('0', 143).ToCharArray();
            foreach (var (start, text) in fields)
                text.CopyTo(0, line, start, text.Length);
            return new string(line);
        }

        /// <summary>A plot line of map 1, department 1: its unit, plot number and number of trees.</summary>
        static string YtorPlot(string unit, string number, string trees) => Ytor((0, "000001"), (6, "00001"), (11, unit), (12, number),
            (25, "190601"), (33, "0025"), (37, "595"), (40, "100"), (51, "10000"), (59, "24"), (61, "01"), (65, "045"),
            (75, "01"), (77, trees), (89, "010000"), (95, "0050"), (107, "24"), (129, "0600000"), (136, "6600000"));

        /// <summary>
        /// YTOR.DAT of two plots of unit 1 and one of unit 2, each with its tree line: diameters 25 and
        /// 18 cm (pine, spruce), 30 cm (pine) and a standing dead birch of 12 cm.
        /// </summary>
        internal static void WriteYtor(string dir) => File.WriteAllLines(Path.Combine(dir, "YTOR.DAT"), new[]
        {
            YtorPlot("1", "01", "002"), "0000010000110000" + "25001" + "18002",
            YtorPlot("1", "02", "001"), "0000010000120000" + "30001",
            YtorPlot("2", "03", "001"), "0000010000230000" + "12033",
        });

        /// <summary>
        /// Ipak/FMPP field data (ImportFromFMPPControl's Import runs FMPPImporter): two plots of one
        /// unit and one of another on map 1 give the top area, the map's area, two treatment units,
        /// a reference unit and cell a plot and a tree a calipered tree (type 3 a standing dead tree), in a
        /// SQLite forest database the program creates. A plot line with a map number that is no
        /// number stops the import at its line and nothing is written.
        /// </summary>
        [Fact]
        public void Fmpp_PlotsAndTreesOfYtor_AndABadLineWritesNothing()
        {
            var info = NewForestDb();
            var dir = Path.Combine(Path.GetTempPath(), "fmpp" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                WriteYtor(dir);
                var importer = new Teldevex.Heureka.DomainLayer.Import.FMPP.FMPPImporter(info, Teldevex.Heureka.DomainLayer.Import.FMPP.HeightInitModelType.Soderberg,
                    dir, "FMPP 2019", null, 5, 1);
                importer.DoWork();

                using (var db = info.CreateForestContext())
                {
                    Assert.Equal(new[] { "1", "FMPP 2019" }, db.Areas.Select(a => a.Description).OrderBy(d => d));
                    Assert.Equal(2, db.TreatmentUnits.Count());
                    Assert.Equal(3, db.ReferenceUnits.Count());
                    Assert.Equal(3, db.Cells.Count());
                    Assert.Equal(new[] { 11, 21, 11 }.OrderBy(c => c), db.Trees.Select(t => t.SpeciesCode).ToList().OrderBy(c => c));
                    Assert.Equal(new double?[] { 18, 25, 30 }, db.Trees.Select(t => t.Diameter).ToList().OrderBy(d => d));
                    Assert.Single(db.DeadTrees);
                }

                File.WriteAllLines(Path.Combine(dir, "YTOR.DAT"), new[] { YtorPlot("1", "01", "000").Replace("000001", "00000x") });
                var ex = Assert.Throws<ApplicationException>(() => new Teldevex.Heureka.DomainLayer.Import.FMPP.FMPPImporter(info,
                    Teldevex.Heureka.DomainLayer.Import.FMPP.HeightInitModelType.Soderberg, dir, "Broken", null, 5, 1).DoWork());
                Assert.Contains("line 1 in file YTOR.DAT", ex.Message);
                using (var db = info.CreateForestContext())
                    Assert.Equal(2, db.Areas.Count());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// The cell rules every importer rests on (CommonFunctions): a blank cell gives the default
        /// or nothing, a comma is a decimal mark, a negative number fails the positive readers, a
        /// year alone is a date, and an enum cell names a defined member by number or name.
        /// </summary>
        [Fact]
        public void ImportCells_BlankDefaultDecimalCommaSignYearAndEnum()
        {
            double? d = null;
            CommonFunctions.AssignDoubleValue(" ", x => d = x);
            Assert.Null(d);
            CommonFunctions.AssignDoubleValue("", x => d = x, 7.5);
            Assert.Equal(7.5, d);
            CommonFunctions.AssignDoubleValue("3,25", x => d = x);
            Assert.Equal(3.25, d);
            Assert.Throws<FormatException>(() => CommonFunctions.AssignPositiveDoubleValue("-1", x => d = x));
            Assert.Throws<FormatException>(() => CommonFunctions.AssignIntValue("12a", x => { }));

            DateTime? year = null;
            CommonFunctions.AssignYear("2019", x => year = x, null, "Inventory year");
            Assert.Equal(new DateTime(2019, 1, 1), year);
            Assert.Contains("Inventory year", Assert.Throws<FormatException>(() => CommonFunctions.AssignYear("19x", x => { }, null, "Inventory year")).Message);

            int member = -1;
            CommonFunctions.AssignEnum("Green", x => member = x, typeof(System.Drawing.KnownColor), null);
            Assert.Equal((int)System.Drawing.KnownColor.Green, member);
            CommonFunctions.AssignEnum("0", x => member = x, typeof(System.Drawing.KnownColor), 5, true);
            Assert.Equal(5, member);
            Assert.Throws<FormatException>(() => CommonFunctions.AssignEnum("99999", x => { }, typeof(System.Drawing.KnownColor), null));
        }
    }
}

namespace PlanStart.Tests
{
    using System.Windows.Forms;
    using DotSpatial.Data;
    using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
    using Teldevex.Heureka.DomainLayer.Forest;

    /// <summary>
    /// The imports as a user runs them: the started program, a project made through File › New on a
    /// SQLite forest database, the External data or Tools menu item and its dialog filled in.
    /// </summary>
    public class ImportMenuTests : ImportJobs
    {
        /// <summary>
        /// External data › Climate scenario: a file of two cells (three lines) becomes one scenario;
        /// the same description again is refused, and a file whose species is no number is reported
        /// and writes nothing.
        /// </summary>
        [Fact]
        public void ClimateScenario()
        {
            NewProject("scenario");
            var good = File("rcp45.txt", "CellId;North;East;TSChangeFactor;Species;SoilMoisture;a;b;c",
                "1;6700000;1500000;1,1;1;2;0,5;0,1;0,01", "1;6700000;1500000;1,1;2;2;0,6;0,2;0,02", "2;6710000;1510000;1,2;1;3;0,7;0,3;0,03");
            var bad = File("bad.txt", "3;6720000;1520000;1,3;pine;2;0,5;0,1;0,01");
            Action<Form, string, string> import = (dialog, path, description) =>
            {
                Named<TextBox>(dialog, "_pathTextBox").Text = path;
                Named<TextBox>(dialog, "_descriptionTextBox").Text = description;
                Press(dialog, "_okButton");
            };
            Run<Teldevex.Heureka.DomainLayer.Import.ClimateScenario.UI.ImportDialog>("External data", "_importClimateScenarioToolStripMenuItem",
                d => import(d, good, "RCP 4.5"));
            Assert.Contains(_boxes, b => b.Contains("Import of scenario succeeded"));
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));

            Run<Teldevex.Heureka.DomainLayer.Import.ClimateScenario.UI.ImportDialog>("External data", "_importClimateScenarioToolStripMenuItem", d =>
            {
                import(d, good, "RCP 4.5");
                import(d, bad, "RCP 8.5");
            });
            Assert.Contains(_boxes, b => b.Contains("already exists"));
            Assert.Single(Errors);

            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal("RCP 4.5", db.Scenarios.Single().Description);
                Assert.Equal(2, db.ScenarioCells.Count());
                Assert.Equal(3, db.ScenarioBiomassEffects.Count());
            }
        }

        /// <summary>
        /// External data › Tree list: a plot file of two stands (three plots) and a tree file under a
        /// root area give a treatment unit a stand, a reference unit and cell a plot and a tree a
        /// line (of the tree type written, an ordinary tree where none is given); a plot file with a
        /// plot named twice is refused with its row and writes nothing.
        /// </summary>
        [Fact]
        public void TreeList()
        {
            NewProject("treelist");
            RootArea("Estate");
            var plots = File("plots.txt", "StandId;PlotId;Area;SiteIndex;East;North",
                "S1;1;100;24;600000;6700000", "S1;2;100;24;600050;6700000", "S2;1;150;20;601000;6701000");
            var trees = File("trees.txt", "StandId;PlotId;TreeId;Species;Diameter;Stems;Age;TreeType;Height",
                "S1;1;1;11;250;1;60;;210", "S1;2;1;21;180;1;50;;160", "S2;1;1;11;300;1;80;;240", "S2;1;2;31;120;1;40;;130");
            var twice = File("twice.txt", "StandId;PlotId;Area", "S3;1;100", "S3;1;100");
            Action<Form, string> import = (dialog, plotFile) =>
            {
                Find<TreeView>(dialog).Single().SelectedNode = Find<TreeView>(dialog).Single().Nodes[0];
                Find<TextBox>(dialog).ElementAt(0).Text = plotFile;
                Find<TextBox>(dialog).ElementAt(1).Text = trees;
                Find<Button>(dialog).Single(b => b.Text == "OK").PerformClick();
            };
            Run<Teldevex.Heureka.DomainLayer.Import.TreeList.UI.TreeListImporterDialog>("External data", "_treeListToolStripMenuItem", d => import(d, twice));
            Assert.Contains(_boxes, b => b.Contains("named twice"));
            Run<Teldevex.Heureka.DomainLayer.Import.TreeList.UI.TreeListImporterDialog>("External data", "_treeListToolStripMenuItem", d => import(d, plots));
            Assert.True(Errors.Count == 0 && _boxes.Count == 1, string.Join("\n", Errors.Concat(_boxes)));

            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal(new[] { "S1", "S2" }, db.TreatmentUnits.Select(u => u.Description).OrderBy(s => s));
                Assert.Equal(3, db.ReferenceUnits.Count());
                Assert.Equal(3, db.Cells.Count());
                Assert.Equal(4, db.Trees.Count());
                Assert.All(db.Trees, t => Assert.Equal((int)Teldevex.Heureka.DomainLayer.CommonForestModels.ExternalTreeType.OrdinaryTree, t.TypeCode));
            }
        }

        /// <summary>
        /// External data › Shape: the polygons of a shapefile become the outlines of the stands their
        /// StandId names; one naming no stand is listed, and OK without a key field is refused.
        /// </summary>
        [Fact]
        public void Shape()
        {
            NewProject("shape");
            Stands("1", "2");
            var fs = new DotSpatial.Data.FeatureSet(DotSpatial.Data.FeatureType.Polygon);
            fs.DataTable.Columns.Add("StandId", typeof(string));
            foreach (var (x, id) in new[] { (600000.0, "1"), (600100.0, "2"), (600200.0, "9") })
                fs.AddFeature(Square(x)).DataRow["StandId"] = id;
            var shp = Path.Combine(Folder, "stands.shp");
            fs.SaveAs(shp, true);

            Run<Teldevex.Heureka.DomainLayer.Import.GIS.Shape.UI.ImportFromShapeDialog>("External data", "_importShapeToolStripMenuItem", d =>
            {
                Named<TextBox>(d, "_pathTextBox").Text = shp;
                Press(d, "_okButton");
                var fields = Named<CheckedListBox>(d, "_keyFieldsListBox");
                fields.Items.Add("StandId");
                fields.SetItemChecked(0, true);
                Press(d, "_okButton");
            });
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            Assert.Contains("Select a shape file", _boxes[0]);
            Assert.Contains("2 polygons imported", _boxes[1]);
            Assert.Contains("match no stand: 9", _boxes[1]);
            using (var db = ForestDb.CreateForestContext())
            {
                var units = db.TreatmentUnits.ToDictionary(u => u.TreatmentUnitGuid, u => u.Description);
                var outlines = db.GIS_Polygons.ToList();
                Assert.Equal(new[] { "1", "2" }, outlines.Select(p => units[p.TreatmentUnitGuid]).OrderBy(n => n));
                Assert.Equal(10000, outlines.First(p => units[p.TreatmentUnitGuid] == "2").Shape.Area, 3);
            }
        }

        /// <summary>
        /// Tools › Update shape border: of three stands in a row the middle one borders both others
        /// (two pairs, each stored both ways); a stand without an outline takes no part.
        /// </summary>
        [Fact]
        public void ShapeBorder()
        {
            NewProject("borders");
            StandsInARow();
            Run<Teldevex.Heureka.DomainLayer.Import.GIS.Shape.UI.UpdateNeighbourBorder>("Tools", "_updateShapeBorderToolStripMenuItem", d => Press(d, "_okButton"));
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            using (var db = ForestDb.CreateForestContext())
            {
                var units = db.TreatmentUnits.ToDictionary(u => u.TreatmentUnitGuid, u => u.Description);
                var pairs = db.TreatmentUnitNeighbours.ToList().Select(n => units[n.TreatmentUnitGuid] + "-" + units[n.TreatmentUnitNeighbourGuid]).OrderBy(p => p);
                Assert.Equal(new[] { "1-2", "2-1", "2-3", "3-2" }, pairs);
                Assert.All(db.TreatmentUnitNeighbours, n => Assert.Equal(100, n.CommonBorderLength));
            }
        }

        /// <summary>
        /// Tools › Find cliques and clusters on three stands in a row: two cliques (1-2, 2-3), each
        /// a row a member stand, and the harvest clusters of the bordering stands.
        /// </summary>
        [Fact]
        public void CliquesAndClusters()
        {
            NewProject("cliques");
            StandsInARow();
            Run<Teldevex.Heureka.DomainLayer.Import.GIS.Shape.UI.CliquesAndClustersDialog>("Tools", "_findCliquesAndClustersToolStripMenuItem", d => Press(d, "_okButton"));
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            Assert.Contains("2 maximal cliques", _boxes.Last());
            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal(2, db.Cliques.Select(c => c.CliqueGuid).Distinct().Count());
                Assert.Equal(4, db.Cliques.Count());
                Assert.NotEmpty(db.HarvestClusters);
            }
        }

        /// <summary>
        /// External data › Stand register › Link to existing: the area's treatment units get the
        /// stand object of their stand id; a unit whose id the register lacks is listed and left.
        /// </summary>
        [Fact]
        public void StandRegisterLink()
        {
            NewProject("link");
            Stands("1", "2", "3");
            Register("Register 2019", new StandObjectEntity { StandId = "1" }, new StandObjectEntity { StandId = " 2" }, new StandObjectEntity { StandId = "7" });
            Run<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.LinkToTreatmentUnitDialog>("External data", "_standRegisterLinkToExistingToolStripMenuItem", d => Press(d, "_okButton"));
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            Assert.Contains("2 treatment units linked", _boxes.Single());
            Assert.Contains("no stand of the same id: 3", _boxes.Single());
            using (var db = ForestDb.CreateForestContext())
            {
                var stands = db.StandObjects.ToDictionary(o => o.StandObjectGuid, o => o.StandId.Trim());
                Assert.Equal(new[] { "1:1", "2:2", "3:" }, db.TreatmentUnits.ToList()
                    .Select(u => u.Description + ":" + (u.StandObjectGuid == null ? "" : stands[u.StandObjectGuid.Value])).OrderBy(x => x));
            }
        }

        // A stand object with all that Simulate tree list needs: area, age, site index, basal area,
        // stems, and the heights, diameters and proportions of pine and spruce.
        private static StandObjectEntity simulatedStand(string id) => new StandObjectEntity
        {
            StandId = id, TotalArea = 2, ProductiveArea = 2, MeanAge = 60, SIS = 24, SiteIndexSpecies = 1, BasalArea = 24, Stems = 800,
            MeanHeightTotal = 20, MeanDiameterTotal = 22, Proportion_Pine = 0.6f, Proportion_Spruce = 0.4f, MeanHeight_Pine = 20, MeanHeight_Spruce = 19,
            MeanDiameter_Pine = 23, MeanDiameter_Spruce = 21, CountyCode = 5, CoordEast = 600000, CoordNorth = 6600000, Latitude = 59.5f, Altitude = 100, EvenAgedCode = 1,
            Date = DateOnly.FromDateTime(new DateTime(2019, 6, 1)),
        };

        /// <summary>
        /// External data › Stand register › Simulate tree list: each stand object with basal area,
        /// stems, height, age and species becomes a treatment unit with its plot and Weibull trees
        /// under a new area named as the register; a stand without mean age is listed and left out.
        /// </summary>
        [Fact]
        public void SimulateTreeList()
        {
            NewProject("simulate");
            var bare = simulatedStand("3");
            bare.MeanAge = null;
            var first = simulatedStand("1");
            Register("Register 2019", first, simulatedStand("2"), bare);
            // Stand 1's outline as the register keeps it (east north pairs of a ring).
            using (var db = ForestDb.CreateForestContext())
            {
                db.StandObjectShapes.Add(new StandObjectShapeEntity { StandObjectGuid = first.StandObjectGuid, Shape = "600000 6600000 600100 6600000 600100 6600100 600000 6600000", Hole = false });
                db.SaveChanges();
            }
            Run<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.SimulateTreeDialog>("External data", "_simulateTreelistToolStripMenuItem", d => Press(d, "_okButton"));
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            Assert.True(_boxes.Single().Trim().StartsWith("1 stands could not be simulated"), _boxes.Single());
            Assert.Contains("3: Value for mean age total is missing", _boxes.Single());
            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal("Register 2019", db.Areas.Single().Description);
                Assert.Equal(new[] { "1", "2" }, db.TreatmentUnits.Select(u => u.Description).OrderBy(x => x));
                Assert.Equal(2, db.Cells.Count());
                var trees = db.Trees.ToList();
                Assert.NotEmpty(trees);
                Assert.Equal(new[] { 11, 21 }, trees.Select(t => t.SpeciesCode).Distinct().OrderBy(c => c));
                Assert.Equal("1", db.TreatmentUnits.Single(u => u.GIS_Polygon != null).Description);
                Assert.Equal(5000, db.GIS_Polygons.Single().Shape.Area);
            }
        }

        /// <summary>
        /// Simulate tree list: a stand object without basal area and stems has nothing to compute
        /// its stems from, so it is listed and left out although its diameters and proportions name
        /// the same species.
        /// </summary>
        [Fact]
        public void SimulateTreeListLeavesOutAStandWithoutBasalAreaAndStems()
        {
            NewProject("simulate");
            var empty = simulatedStand("2");
            empty.BasalArea = null;
            empty.Stems = null;
            Register("Register 2019", simulatedStand("1"), empty);
            Run<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.SimulateTreeDialog>("External data", "_simulateTreelistToolStripMenuItem", d => Press(d, "_okButton"));
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            Assert.True(_boxes.Single().Trim().StartsWith("1 stands could not be simulated"), _boxes.Single());
            Assert.Contains("2: Basal area is missing", _boxes.Single());
            using (var db = ForestDb.CreateForestContext())
                Assert.Equal(new[] { "1" }, db.TreatmentUnits.Select(u => u.Description));
        }

        /// <summary>
        /// External data › Impute: the page it opens imputes the chosen register's stand objects from
        /// the forest's reference units, the nearest in age, basal area and height; a stand object
        /// without them is left out.
        /// </summary>
        [Fact]
        public void Impute()
        {
            NewProject("impute");
            Guid young = Guid.NewGuid(), old = Guid.NewGuid();
            using (var db = ForestDb.CreateForestContext())
            {
                db.ReferenceUnits.Add(new ReferenceUnitEntity { ReferenceUnitGuid = young, MeanAgeTotal = 20, TotalBasalArea = 8, MeanHeightArithmetic = 7, SiteIndex = 24 });
                db.ReferenceUnits.Add(new ReferenceUnitEntity { ReferenceUnitGuid = old, MeanAgeTotal = 90, TotalBasalArea = 28, MeanHeightArithmetic = 24, SiteIndex = 24 });
                db.SaveChanges();
            }
            Register("Register 2019", new StandObjectEntity { StandId = "1", MeanAge = 25, BasalArea = 10, MeanHeightTotal = 8 },
                new StandObjectEntity { StandId = "2", MeanAge = 80, BasalArea = 25, MeanHeightTotal = 22 }, new StandObjectEntity { StandId = "3" });
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                {
                    _boxes.Add(string.Join(" ", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box))));
                    Post(box, () => Find<Button>(box).First().PerformClick());
                }
                return false;
            };
            Click(Menu("External data"), "_imputeToolStripMenuItem");
            var page = Find<Teldevex.Heureka.DomainLayer.Imputation.UI.ImputationControl>(Form).Single();
            Press(page, "_imputeButton");
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            Assert.Contains("2 of 3 stand objects imputed from 2 reference units", _boxes.Single());
            using (var db = ForestDb.CreateForestContext())
            {
                var stands = db.StandObjects.ToDictionary(o => o.StandObjectGuid, o => o.StandId);
                Assert.Equal(new[] { "1:" + young, "2:" + old }, db.StandObjectCells.ToList().Select(c => stands[c.StandObjectGuid] + ":" + c.ReferenceUnitGuid).OrderBy(x => x));
            }
        }

        /// <summary>
        /// External data › Stand register › Import: a register file with a stand without its id is
        /// refused with its line and writes nothing; without it, the register and its two stand
        /// objects are written.
        /// </summary>
        [Fact]
        public void StandRegister()
        {
            NewProject("register");
            string header = "AreaLevel2;AreaLevel3;StandId;TotalArea;ProductiveArea;MeanAge;BasalArea;MeanHeight;SIS;CountyCode;Altitude;InventoryYear;ProportionPine;ProportionSpruce";
            string[] stands = { "Estate;;1;2;2;60;24;20;24;5;100;2019;0.6;0.4", "Estate;;2;1.5;1.5;40;18;14;22;5;120;2019;0.2;0.8" };
            var bad = File("bad.csv", new[] { header }.Concat(stands).Concat(new[] { "Estate;;;1;1;50;20;16;24;5;100;2019;1;0" }).ToArray());
            var good = File("register.csv", new[] { header }.Concat(stands).ToArray());
            Action<Form, string> import = (dialog, path) =>
            {
                Named<TextBox>(dialog, "_standRegisterPathTextBox").Text = path;
                Named<TextBox>(dialog, "_standRegisterDescriptionTextBox").Text = "Register 2019";
                Press(dialog, "_okButton");
            };
            Run<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.ImportStandRegisterDialog>("External data", "_importStandRegisterToolStripMenuItem", d =>
            {
                import(d, bad);
                import(d, good);
            });
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            Assert.Contains("StandId is mandatory", _boxes[0]);
            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal("Register 2019", db.StandRegisters.Single().Description);
                Assert.Equal(new[] { "1", "2" }, db.StandObjects.Select(o => o.StandId.Trim()).OrderBy(x => x));
                Assert.Equal(1.5, db.StandObjects.Single(o => o.StandId.Trim() == "2").TotalArea);
            }
        }

        /// <summary>
        /// External data › Stand register › Import: a contorta site index given as SIS and SIH is
        /// stored as pine's in both (0.9 · 20 + 4 = 22).
        /// </summary>
        [Fact]
        public void StandRegister_AContortaSihIsConvertedToPineAsItsSis()
        {
            NewProject("register");
            var file = File("register.csv", "AreaLevel2;AreaLevel3;StandId;TotalArea;ProductiveArea;SIS;SIH;SiteIndexSpecies;CountyCode", "Estate;;1;2;2;20;20;C;5");
            Run<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.ImportStandRegisterDialog>("External data", "_importStandRegisterToolStripMenuItem", d =>
            {
                Named<TextBox>(d, "_standRegisterPathTextBox").Text = file;
                Named<TextBox>(d, "_standRegisterDescriptionTextBox").Text = "Register";
                Press(d, "_okButton");
            });
            Assert.True(Errors.Count == 0, string.Join("\n", Errors.Concat(_boxes)));
            using (var db = ForestDb.CreateForestContext())
            {
                var stand = db.StandObjects.Single();
                Assert.Equal((int)Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode.Pine, stand.SiteIndexSpecies);
                Assert.Equal(22, stand.SIS.Value, 3);
                Assert.Equal(22, stand.SIH.Value, 3);
            }
        }

        /// <summary>
        /// External data › Stand register › Import of an SS 637009 file: its two living compartments
        /// become stand objects of the register, the first with its outline, and so does the infield
        /// without trees, of its land use; the dead wood one is named among the parser's messages and
        /// left out. The first one's key habitat half, split off as the default answer asks, becomes a
        /// stand of its own.
        /// </summary>
        [Fact]
        public void StandRegisterXml()
        {
            NewProject("xml");
            Run<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.ImportStandRegisterDialog>("External data", "_importStandRegisterToolStripMenuItem", d =>
            {
                Named<TextBox>(d, "_standRegisterPathTextBox").Text = Path.Combine(ImportsTests.Data, "standregister.xml");
                Named<TextBox>(d, "_standRegisterDescriptionTextBox").Text = "Testskogen";
                Press(d, "_okButton");
            }, text => text.Contains("management class") ? "No" : "Yes|OK");
            Assert.True(Errors.Count == 0, string.Join("\n", Errors.Concat(_boxes)));
            Assert.Contains("No valid layer rows found for compartment 3", _boxes[0]);
            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal(new[] { "1:0", "1_NC:0", "2:0", "4:" + (int)Teldevex.Heureka.DomainLayer.CommonForestModels.LandUseForestand.E4_0 },
                    db.StandObjects.ToList().Select(o => o.StandId.Trim() + ":" + o.LandUse).OrderBy(x => x));
                // The split nature conservation part is a stand of its own, set aside within stand 1,
                // which keeps its outline.
                var stand1 = db.StandObjects.Single(o => o.StandId.Trim() == "1");
                Assert.Equal(stand1.StandObjectGuid, db.StandObjects.Single(o => o.StandId.Trim() == "1_NC").SetAsideWithinParentStandObjectGuid);
                Assert.Equal(stand1.StandObjectGuid, db.StandObjectShapes.Single().StandObjectGuid);
            }
        }

        /// <summary>
        /// A population of the whole stand beside the main one in the split compartment becomes an
        /// overstorey layer of stand 1 and, a stand object of its own, of its nature conservation part.
        /// </summary>
        [Fact]
        public void StandRegisterXml_TheLayerOfASplitStandIsCopiedOntoItsNatureConservationPart()
        {
            var xml = System.IO.File.ReadAllText(Path.Combine(ImportsTests.Data, "standregister.xml"));
            var file = File("layers.xml", xml.Insert(xml.IndexOf("<characterising>"), "<object><Object_Population gml:id=\"c1obs\"><treeLayer>obs</treeLayer>"
                + "<treeSpecies>E2_1_1</treeSpecies><obs><ObsP_MeanDiameter><result uom=\"cm\">30</result></ObsP_MeanDiameter></obs>"
                + "<obs><ObsP_StandBasalArea><result uom=\"m2ha\">4</result></ObsP_StandBasalArea></obs></Object_Population></object>"));
            NewProject("xml");
            Run<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.ImportStandRegisterDialog>("External data", "_importStandRegisterToolStripMenuItem", d =>
            {
                Named<TextBox>(d, "_standRegisterPathTextBox").Text = file;
                Named<TextBox>(d, "_standRegisterDescriptionTextBox").Text = "Testskogen";
                Press(d, "_okButton");
            }, text => text.Contains("management class") ? "No" : "Yes|OK");
            Assert.True(Errors.Count == 0, string.Join("\n", Errors.Concat(_boxes)));
            using (var db = ForestDb.CreateForestContext())
            {
                var stands = db.StandObjects.ToList();
                Assert.Equal(new[] { "1", "1_NC" }, stands.Where(o => o.Layer == (int)Teldevex.Heureka.DomainLayer.CommonForestModels.TreeLayerTypeCode.OverstoreyLayer)
                    .Select(o => stands.Single(p => p.StandObjectGuid == o.ParentStandObjectGuid).StandId.Trim()).OrderBy(x => x));
            }
        }

        /// <summary>
        /// The common application layer's stand register and map import (the map's buffer zone result opens the dialog as
        /// here): the register's stands are simulated under a new area named as the register, and the
        /// shapefile's polygons become the outlines of the stands their StandId names; one naming no
        /// stand is left out.
        /// </summary>
        [Fact]
        public void StandRegisterAndMap()
        {
            NewProject("registermap");
            var register = File("buffer.csv", "AreaLevel2;AreaLevel3;StandId;TotalArea;ProductiveArea;MeanAge;BasalArea;Stems;MeanHeight;MeanDiameter;SIS;SiteIndexSpecies;CountyCode;Altitude;Latitude;CoordEast;CoordNorth;EvenAgedCode;ClimateCode;InventoryYear;ProportionPine;ProportionSpruce;MeanHeightPine;MeanHeightSpruce;MeanDiameterPine;MeanDiameterSpruce",
                "Estate;;1;2;2;60;24;800;20;22;24;T;5;100;59.5;600000;6600000;1;1;2019;0.6;0.4;20;19;23;21",
                "Estate;;2;1;1;40;18;900;14;17;22;G;5;120;59.5;600100;6600000;1;1;2019;0.2;0.8;15;14;18;16");
            var fs = new DotSpatial.Data.FeatureSet(DotSpatial.Data.FeatureType.Polygon);
            fs.DataTable.Columns.Add("StandId", typeof(string));
            foreach (var (x, id) in new[] { (600000.0, "1"), (600100.0, "2"), (600200.0, "9") })
                fs.AddFeature(Square(x)).DataRow["StandId"] = id;
            var shp = Path.Combine(Folder, "buffer.shp");
            fs.SaveAs(shp, true);
            Run<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.ImportStandRegisterAndMapDialog>(() =>
            {
                // The importer asks for the area of the simulated stands: a new one.
                var importStep = Step;
                Step = () =>
                {
                    if (Open<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.SimulateTreeDialog>() is Form simulate && simulate.Tag == null)
                    {
                        simulate.Tag = "answered";
                        Post(simulate, () => Press(simulate, "_okButton"));
                        return false;
                    }
                    return importStep();
                };
                var e = new[] { shp, register, "StandId" };
                using (var dialog = new Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.ImportStandRegisterAndMapDialog(e[1], e[0], e[2]))
                    dialog.ShowDialog();
            }, d => Press(d, "_importBtn"), text => "Yes|OK");
            Assert.True(Errors.Count == 0, string.Join("\n", Errors.Concat(_boxes)));
            Assert.Contains("Import of stand register and maps completed", _boxes.Last());
            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal("buffer", db.StandRegisters.Single().Description);
                var units = db.TreatmentUnits.ToDictionary(u => u.TreatmentUnitGuid, u => u.Description);
                Assert.Equal(new[] { "1", "2" }, units.Values.OrderBy(n => n));
                Assert.Equal(new[] { "1", "2" }, db.GIS_Polygons.ToList().Select(p => units[p.TreatmentUnitGuid]).OrderBy(n => n));
            }
        }

        /// <summary>
        /// External data › kNN: the stands of a kNN file become a stand register for tree simulation;
        /// a stand without an area is named and left out.
        /// </summary>
        [Fact]
        public void KNN()
        {
            NewProject("knn");
            var knn = Path.Combine(ImportsTests.Data, "knn.csv");
            Run<Teldevex.Heureka.DomainLayer.Import.KNN.UI.ImportKNNDialog>("External data", "_importKNNToolStripMenuItem", d =>
            {
                Named<TextBox>(d, "_standRegisterPathTextBox").Text = knn;
                Named<TextBox>(d, "_standRegisterDescriptionTextBox").Text = "kNN 2019";
                Press(d, "_okButton");
            });
            Assert.True(Errors.Count == 0, string.Join("\n", Errors.Concat(_boxes)));
            Assert.Contains("Line 4: stand id or area missing", _boxes.Last());
            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal(new[] { "101", "102" }, db.StandObjects.Select(o => o.StandId.Trim()).OrderBy(x => x));
            }
        }

        /// <summary>
        /// External data › kNN, raster cells: each cell of 25 m becomes a stand named by its
        /// coordinates, of 0.0625 ha; a cell without its northing is named and left out.
        /// </summary>
        [Fact]
        public void KNNCells()
        {
            NewProject("knncells");
            var knn = File("cells.csv", "CoordEast;CoordNorth;Age;BasalArea;Height;Diameter;VolumePine;VolumeSpruce;CountyCode;SIS;SiteIndexSpecies;Altitude",
                "600000;6600000;45;20;165;19;120;45;5;24;T;120", "600025;6600000;80;26;215;27;30;200;5;28;G;90", "600050;;30;8;70;9;40;0;5;22;T;100");
            Run<Teldevex.Heureka.DomainLayer.Import.KNN.UI.ImportKNNDialog2>("External data", "_importKNN2ToolStripMenuItem", d =>
            {
                Named<TextBox>(d, "_standRegisterPathTextBox").Text = knn;
                Named<TextBox>(d, "_standRegisterDescriptionTextBox").Text = "kNN cells";
                Press(d, "_okButton");
            });
            Assert.True(Errors.Count == 0, string.Join("\n", Errors.Concat(_boxes)));
            Assert.Contains("Line 4: stand id or area missing", _boxes.Last());
            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal(new[] { "600000_6600000", "600025_6600000" }, db.StandObjects.Select(o => o.StandId.Trim()).OrderBy(x => x));
                Assert.All(db.StandObjects, o => Assert.Equal(0.0625, o.TotalArea.Value, 6));
            }
        }

        /// <summary>
        /// External data › Map: a folder whose world file lacks its image is refused; the pyramid of
        /// two road map images (10 m pixels) is built in the chosen folder and its eight tiles, six on
        /// level 1 and two on level 2, are written to the road map table.
        /// </summary>
        [Fact]
        public void Map()
        {
            NewProject("map");
            string source = Path.Combine(Folder, "maps"), broken = Path.Combine(Folder, "broken"), pyramid = Path.Combine(Folder, "pyramid");
            foreach (var dir in new[] { source, broken, pyramid })
                Directory.CreateDirectory(dir);
            foreach (var (name, east) in new[] { ("west", "600000"), ("east", "606000") })
            {
                using (var image = new Bitmap(600, 600))
                    image.Save(Path.Combine(source, name + ".tif"), ImageFormat.Tiff);
                System.IO.File.WriteAllLines(Path.Combine(source, name + ".tfw"), new[] { "10.0", "0", "0", "-10.0", east, "6700000" });
            }
            System.IO.File.Copy(Path.Combine(source, "west.tfw"), Path.Combine(broken, "west.tfw"));
            Run<Teldevex.Heureka.DomainLayer.Import.GIS.Map.UI.ImportFromMap>("External data", "_importMapToolStripMenuItem", d =>
            {
                var browser = (FolderBrowserDialog)d.GetType().GetField("folderBrowserDialog1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d);
                Action<string, string> browse = (button, path) =>
                {
                    browser.SelectedPath = path;
                    Press(d, button);
                };
                browse("btnSelectPath", broken);
                browse("btnSelectPath", source);
                Assert.Equal("Road", Named<ComboBox>(d, "cbxMapType").Text);
                browse("btnSelectPathPyramid", pyramid);
                Press(d, "okButton");
                browse("buttonSelectPyramidPath", pyramid);
                Press(d, "button1");
            });
            Assert.True(Errors.Count == 0, string.Join("\n", Errors.Concat(_boxes)));
            Assert.Equal(new[] { "One or more graphical files are missing!", "Pyramides created!", "Import succeeded" }, _boxes.Select(b => b.Split(new[] { "  " }, StringSplitOptions.None)[0].Trim()));
            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal(new short[] { 1, 1, 1, 1, 1, 1, 2, 2 }, db.GIS_MAP_ROAD.Select(t => t.pyramidLevel).OrderBy(l => l));
            }
        }

        /// <summary>
        /// External data › Ipak: a YTOR.DAT whose third plot line has no map number is refused at its
        /// line and writes nothing; the folder of a YTOR.DAT of three plots in two units, confirmed for
        /// the county shown and not projected, gives a new top area with the map's area, the units,
        /// their plots and trees.
        /// </summary>
        [Fact]
        public void Fmpp()
        {
            NewProject("fmpp");
            var dir = Path.Combine(Folder, "ipak");
            Directory.CreateDirectory(dir);
            ImportsTests.WriteYtor(dir);
            var broken = Path.Combine(Folder, "broken");
            Directory.CreateDirectory(broken);
            System.IO.File.WriteAllLines(Path.Combine(broken, "YTOR.DAT"), System.IO.File.ReadAllLines(Path.Combine(dir, "YTOR.DAT")).Select((l, i) => i == 4 ? "00000x" + l.Substring(6) : l));
            Run<Teldevex.Heureka.DomainLayer.Import.FMPP.UI.ImportFromFMPPDialog>("External data", "_importIpakToolStripMenuItem", d =>
            {
                Named<TextBox>(d, "_ytorTextBox").Text = broken;
                Named<TextBox>(d, "_descriptionTextBox").Text = "Broken";
                Press(d, "_importButton");
                Named<TextBox>(d, "_ytorTextBox").Text = dir;
                Named<TextBox>(d, "_descriptionTextBox").Text = "FMPP 2019";
                Press(d, "_importButton");
            }, text => text.Contains("future date") ? "No" : "Yes|OK");
            Assert.Contains("An error occured at line 5 in file YTOR.DAT", Errors.Single());
            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal(new[] { "1", "FMPP 2019" }, db.Areas.Select(a => a.Description).OrderBy(d => d));
                Assert.Equal(2, db.TreatmentUnits.Count());
                Assert.Equal(3, db.ReferenceUnits.Count());
                Assert.Equal(3, db.Trees.Count());
                Assert.Single(db.DeadTrees);
            }
        }
    }

    /// <summary>
    /// The imports that only ExtendedMainForm offers, run from its Data management menu as
    /// PlanStart's imports are run from its menus.
    /// </summary>
    public class DataManagementImportTests : ImportJobs
    {
        public DataManagementImportTests() : base(() => new Teldevex.Heureka.ApplicationLayer.Common.ExtendedMainForm())
        {
        }

        /// <summary>
        /// Data management › Import treatment proposals: a file's proposals become rows of the treatment
        /// units its stand ids name under the area, one a treatment of a "+" list, a thinning grade of
        /// 30 as 0.3; a stand of no unit is listed and left out.
        /// </summary>
        [Fact]
        public void TreatmentProposal()
        {
            NewProject("proposals");
            Stands("1", "2");
            var path = File("proposals.txt", "AreaLevel2;AreaLevel3;StandId;Treatment;Year;Species;ThinningForm;ThinningGrade",
                "Estate;;1;Thinning;2025;;Low;30", "Estate;;2;FinalFelling+SoilPreparation;2030;auto;;", "Estate;;9;Thinning;2025;;;");
            Run<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.TreatmentProposalDialog>("Data management", "_importTreatmentProposalToolStrip", d =>
            {
                Named<TextBox>(d, "_pathTextBox").Text = path;
                Press(d, "_okButton");
            }, text => "OK");
            Assert.True(Errors.Count == 0, string.Join("\n", Errors.Concat(_boxes)));
            Assert.Contains("have no treatment unit in the area: 9", _boxes.Single());
            using (var db = ForestDb.CreateForestContext())
            {
                db.Database.OpenConnection();
                using (var read = db.Database.GetDbConnection().CreateCommand())
                {
                    read.CommandText = "SELECT u.Description, p.TreatmentType, p.Year, p.ThinningForm, ROUND(p.ThinningIntensity, 3) FROM TreatmentProposal p" +
                        " JOIN TreatmentUnit u ON u.TreatmentUnitGuid = p.TreatmentUnitGuid ORDER BY u.Description, p.TreatmentType DESC";
                    var rows = new List<string>();
                    using (var reader = read.ExecuteReader())
                        while (reader.Read())
                            rows.Add(string.Join(":", Enumerable.Range(0, 5).Select(i => Convert.ToString(reader[i], System.Globalization.CultureInfo.InvariantCulture))));
                    Assert.Equal(new[] { "1:4:2025:1:0.3", "2:16:2030::", "2:8:2030::" }, rows);
                }
            }
        }

        /// <summary>
        /// File › New with the stand register importer: the register's two stands are imported into
        /// the new project's forest database and, as the importer then offers, simulated into
        /// treatment units with their trees.
        /// </summary>
        [Fact]
        public void NewProjectStandRegister()
        {
            var path = File("register.csv", "AreaLevel2;AreaLevel3;StandId;TotalArea;ProductiveArea;MeanAge;BasalArea;Stems;MeanHeight;MeanDiameter;SIS;SiteIndexSpecies;CountyCode;Altitude;Latitude;CoordEast;CoordNorth;EvenAgedCode;ClimateCode;InventoryYear;ProportionPine;ProportionSpruce;MeanHeightPine;MeanHeightSpruce;MeanDiameterPine;MeanDiameterSpruce",
                "Estate;;1;2;2;60;24;800;20;22;24;T;5;100;59.5;600000;6600000;1;1;2019;0.6;0.4;20;19;23;21",
                "Estate;;2;1;1;40;18;900;14;17;22;G;5;120;59.5;600100;6600000;1;1;2019;0.2;0.8;15;14;18;16");
            NewProject("register", "New stand register importer", page =>
            {
                Named<TextBox>(page, "_standRegisterPathTextBox").Text = path;
                Named<TextBox>(page, "_standRegisterDescriptionTextBox").Text = "Register 2019";
            }, text => "Yes|OK", () =>
            {
                var simulate = Open<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.SimulateTreeDialog>();
                if (simulate == null || simulate.Tag != null)
                    return false;
                simulate.Tag = "answered";
                Post(simulate, () => Press(simulate, "_okButton"));
                return true;
            });
            Assert.True(Errors.Count == 0 && Projects.ActiveProject != null, string.Join("\n", Errors.Concat(_boxes)));
            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal("Register 2019", db.StandRegisters.Single().Description);
                Assert.Equal(new[] { "1", "2" }, db.StandObjects.Select(o => o.StandId.Trim()).OrderBy(x => x));
                Assert.Equal(new[] { "1", "2" }, db.TreatmentUnits.Select(u => u.Description).OrderBy(x => x));
                Assert.NotEmpty(db.Trees);
            }
        }

        /// <summary>
        /// File › New with the tree list importer: a plot file of two stands and its tree file become
        /// a root area named as the plot file, with a treatment unit a stand and a tree a line.
        /// </summary>
        [Fact]
        public void NewProjectTreeList()
        {
            var plots = File("plots.txt", "StandId;PlotId;Area;SiteIndex;East;North", "S1;1;100;24;600000;6700000", "S2;1;150;20;601000;6701000");
            var trees = File("trees.txt", "StandId;PlotId;TreeId;Species;Diameter;Stems;Age;TreeType;Height",
                "S1;1;1;11;250;1;60;;210", "S2;1;1;11;300;1;80;;240", "S2;1;2;31;120;1;40;;130");
            NewProject("treelist", "Tree list", page =>
            {
                Find<TextBox>(page).ElementAt(0).Text = plots;
                Find<TextBox>(page).ElementAt(1).Text = trees;
            }, text => "OK");
            Assert.True(Errors.Count == 0 && Projects.ActiveProject != null, string.Join("\n", Errors.Concat(_boxes)));
            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal("plots", db.Areas.Single().Description);
                Assert.Equal(new[] { "S1", "S2" }, db.TreatmentUnits.Select(u => u.Description).OrderBy(x => x));
                Assert.Equal(3, db.Trees.Count());
            }
        }

        /// <summary>
        /// File › New with the FMPP importer: the folder's YTOR.DAT of three plots in two units, not
        /// projected, gives the new project's forest its areas, units, plots and trees.
        /// </summary>
        [Fact]
        public void NewProjectFmpp()
        {
            var dir = Path.Combine(Folder, "ipak");
            Directory.CreateDirectory(dir);
            ImportsTests.WriteYtor(dir);
            NewProject("fmpp", "FMPP", page =>
            {
                Named<TextBox>(page, "_ytorTextBox").Text = dir;
                Named<TextBox>(page, "_descriptionTextBox").Text = "FMPP 2019";
            }, text => text.Contains("future date") ? "No" : "Yes|OK");
            Assert.True(Errors.Count == 0 && Projects.ActiveProject != null, string.Join("\n", Errors.Concat(_boxes)));
            using (var db = ForestDb.CreateForestContext())
            {
                Assert.Equal(2, db.TreatmentUnits.Count());
                Assert.Equal(3, db.ReferenceUnits.Count());
                Assert.Equal(3, db.Trees.Count());
            }
        }

        /// <summary>
        /// File › New with the kNN importer: the kNN file's stands become the new project's stand
        /// register; the stand without an area is named and left out.
        /// </summary>
        [Fact]
        public void NewProjectKNN()
        {
            NewProject("knn", "kNN", page =>
            {
                Named<TextBox>(page, "_standRegisterPathTextBox").Text = Path.Combine(ImportsTests.Data, "knn.csv");
                Named<TextBox>(page, "_standRegisterDescriptionTextBox").Text = "kNN 2019";
            }, text => text.Contains("simulate trees") ? "No" : "Yes|OK");
            Assert.True(Errors.Count == 0 && Projects.ActiveProject != null, string.Join("\n", Errors.Concat(_boxes)));
            Assert.Contains(_boxes, b => b.Contains("Line 4: stand id or area missing"));
            using (var db = ForestDb.CreateForestContext())
                Assert.Equal(new[] { "101", "102" }, db.StandObjects.Select(o => o.StandId.Trim()).OrderBy(x => x));
        }

        /// <summary>
        /// Data management › Edit treatment proposals: a thinning without its year is refused; with it,
        /// the proposal added for a stand of the area is written on OK, its grade in percent as a
        /// fraction.
        /// </summary>
        [Fact]
        public void TreatmentProposalEditor()
        {
            NewProject("editor");
            Stands("1", "2");
            string refused = null;
            Run<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.TreatmentProposalEditorDialog>("Data management", "_editTreatmentProposalToolStrip", d =>
            {
                var units = Named<ComboBox>(d, "_treatmentUnitComboBox");
                units.SelectedIndex = units.Items.Count - 1;
                var treatments = Named<ComboBox>(d, "_treatmentCombo");
                treatments.SelectedItem = treatments.Items.Cast<Teldevex.Heureka.BaseLayer.Utilities.EnumNameValueItem<int>>().Single(t => t.Value == 4);
                Named<ComboBox>(d, "_thinningFormComboBox").SelectedIndex = 1;
                Named<ComboBox>(d, "_speciesComboBox").SelectedIndex = 0;
                Named<TextBox>(d, "_thinningIntensityTextBox").Text = "25";
                Press(d, "_addButton");
                var errors = (ErrorProvider)d.GetType().GetField("errorProvider1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d);
                refused = errors.GetError(Named<Button>(d, "_addButton"));
                Named<TextBox>(d, "_yearTextBox").Text = "2030";
                Press(d, "_addButton");
                Press(d, "_okButton");
            }, text => "OK");
            Assert.True(Errors.Count == 0, string.Join("\n", Errors.Concat(_boxes)));
            Assert.Equal("Invalid year", refused);
            using (var db = ForestDb.CreateForestContext())
            {
                db.Database.OpenConnection();
                using (var read = db.Database.GetDbConnection().CreateCommand())
                {
                    read.CommandText = "SELECT u.Description || ':' || p.TreatmentType || ':' || p.Year || ':' || p.ThinningForm || ':' || ROUND(p.ThinningIntensity, 3)" +
                        " FROM TreatmentProposal p JOIN TreatmentUnit u ON u.TreatmentUnitGuid = p.TreatmentUnitGuid";
                    Assert.Equal("2:4:2030:1:0.25", read.ExecuteScalar());
                }
            }
        }

        /// <summary>
        /// Data management › Edit treatment proposals on a stand's two proposals as the import writes
        /// them: the grid names their treatments and species; Remove of the one picked takes it off the
        /// grid and, on OK, out of the forest database.
        /// </summary>
        [Fact]
        public void TreatmentProposalEditorRemovesTheProposalPicked()
        {
            NewProject("remove");
            Stands("1");
            using (var db = ForestDb.CreateForestContext())
            {
                var unit = db.TreatmentUnits.Single().TreatmentUnitGuid;
                db.TreatmentUnitProposals.Add(new TreatmentUnitProposalEntity { TreatmentProposalGuid = Guid.NewGuid(), TreatmentUnitGuid = unit, TreatmentType = 4, Year = 2025, Species = -1, ThinningForm = 1, ThinningIntensity = 0.3f });
                db.TreatmentUnitProposals.Add(new TreatmentUnitProposalEntity { TreatmentProposalGuid = Guid.NewGuid(), TreatmentUnitGuid = unit, TreatmentType = 8, Year = 2040, Species = -1 });
                db.SaveChanges();
            }
            string[] shown = null, left = null;
            Run<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.TreatmentProposalEditorDialog>("Data management", "_editTreatmentProposalToolStrip", d =>
            {
                var units = Named<ComboBox>(d, "_treatmentUnitComboBox");
                units.SelectedIndex = units.Items.Count - 1;
                var grid = Named<DataGridView>(d, "dataGridView1");
                shown = grid.Rows.Cast<DataGridViewRow>().SelectMany(r => new[] { r.Cells["TreatmentTypeColumn"].FormattedValue, r.Cells["SpeciesColumn"].FormattedValue })
                    .Select(v => v.ToString()).ToArray();
                // The final felling picked, while the thinning is the current row.
                grid.CurrentCell = grid[0, 0];
                grid.ClearSelection();
                grid.Rows[1].Selected = true;
                Press(d, "_removeButton");
                left = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["YearColumn"].FormattedValue.ToString()).ToArray();
                Press(d, "_okButton");
            }, text => "OK");
            Assert.True(Errors.Count == 0, string.Join("\n", Errors.Concat(_boxes)));
            Assert.Equal(new[] { "Thinning", "Auto", "Final felling", "Auto" }, shown);
            Assert.Equal(new[] { "2025" }, left);
            using (var db = ForestDb.CreateForestContext())
                Assert.Equal(new[] { 2025 }, db.TreatmentUnitProposals.Select(p => p.Year).ToArray());
        }

        /// <summary>
        /// Data management › Edit treatment proposals: after Remove of a stand's proposal, picking the
        /// other stand shows its proposal, and OK deletes only the one removed.
        /// </summary>
        [Fact]
        public void TreatmentProposalEditorShowsAnotherStandAfterARemove()
        {
            NewProject("other");
            Stands("1", "2");
            using (var db = ForestDb.CreateForestContext())
            {
                foreach (var unit in db.TreatmentUnits.ToList())
                    db.TreatmentUnitProposals.Add(new TreatmentUnitProposalEntity { TreatmentProposalGuid = Guid.NewGuid(), TreatmentUnitGuid = unit.TreatmentUnitGuid, TreatmentType = 8, Year = 2030 + int.Parse(unit.Description), Species = -1 });
                db.SaveChanges();
            }
            string[] shown = null;
            Run<Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.TreatmentProposalEditorDialog>("Data management", "_editTreatmentProposalToolStrip", d =>
            {
                var units = Named<ComboBox>(d, "_treatmentUnitComboBox");
                units.SelectedIndex = units.Items.Count - 1;
                var grid = Named<DataGridView>(d, "dataGridView1");
                grid.CurrentCell = grid[0, 0];
                grid.Rows[0].Selected = true;
                Press(d, "_removeButton");
                units.SelectedIndex = 0;
                shown = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["YearColumn"].FormattedValue.ToString()).ToArray();
                Press(d, "_okButton");
            }, text => "OK");
            Assert.True(Errors.Count == 0, string.Join("\n", Errors.Concat(_boxes)));
            Assert.Equal(new[] { "2031" }, shown);
            using (var db = ForestDb.CreateForestContext())
                Assert.Equal(new[] { 2031 }, db.TreatmentUnitProposals.Select(p => p.Year).ToArray());
        }
    }

    /// <summary>
    /// What the import tests share: the main window made, the dialogs a menu item opens driven,
    /// and the stands and registers a job starts from.
    /// </summary>
    public abstract class ImportJobs : ProgramHarness
    {
        protected ImportJobs(Func<Teldevex.Heureka.DomainLayer.Applications.MainFormBase> window = null) : base(window)
        {
        }

        // The texts of the message boxes the dialogs showed, each answered.
        protected readonly List<string> _boxes = new List<string>();

        protected DBInfo ForestDb => Projects.ActiveProject.GetItem<AnalysisArea>().ForestDb;

        /// <summary>
        /// Clicks the menu's item; once its dialog T shows, act fills it in and presses its buttons
        /// (each message box on the way is answered with the first of answer's buttons, '|' between,
        /// that it shows), then the dialog is closed if the job left it open.
        /// </summary>
        protected void Run<T>(string menu, string item, Action<T> act, string answer = "OK") where T : Form =>
            Run(menu, item, act, text => answer);

        protected void Run<T>(string menu, string item, Action<T> act, Func<string, string> answer) where T : Form =>
            Run(() => Click(Menu(menu), item), act, answer);

        /// <summary>
        /// The same for a dialog that only ExtendedMainForm opens (its handler's call, open).
        /// </summary>
        protected void Run<T>(Action open, Action<T> act, Func<string, string> answer) where T : Form
        {
            bool started = false;
            Step = () =>
            {
                if (!Answered(answer) && !started && Open<T>() is T dialog)
                {
                    started = true;
                    Post(dialog, () =>
                    {
                        try
                        {
                            act(dialog);
                        }
                        catch (Exception e)
                        {
                            Errors.Add(e.ToString());
                        }
                        if (!dialog.IsDisposed && dialog.Visible)
                            dialog.Close();
                    });
                }
                return false;
            };
            open();
            Step = null;
        }

        /// <summary>
        /// Answers the message box, closes the list of refused rows or OKs the file browser showing,
        /// if one is; the texts of the first two are kept.
        /// </summary>
        private bool Answered(Func<string, string> answer)
        {
            var box = MessageBox();
            if (box != null)
            {
                var text = string.Join(" ", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box)));
                _boxes.Add(text);
                Post(box, () => (answer(text).Split('|').Select(a => Find<Button>(box).FirstOrDefault(b => b.Text.Replace("&", "") == a))
                    .FirstOrDefault(b => b != null) ?? Find<Button>(box).First()).PerformClick());
            }
            else if (Open<Teldevex.Heureka.BaseLayer.HeurekaForms.ImporterErrorDialog>() is Form listed)
            {
                _boxes.Add(string.Join(" ", Find<TextBox>(listed).Select(t => t.Text)));
                Post(listed, () => listed.Close());
            }
            else if (Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "DialogForm") is Form browser)
                Post(browser, () => Find<Button>(browser).First(b => b.Text == "OK").PerformClick());
            else
                return false;
            return true;
        }

        /// <summary>
        /// File › New of a blank project named so on a new SQLite forest database, whose forest the
        /// importer of this name brings in: fill puts the input on its page, and each message box on
        /// the way is answered as in Run, and any other dialog by dialogs (true when it answered one).
        /// An import refused on its page cancels the wizard.
        /// </summary>
        protected void NewProject(string name, string importer, Action<Control> fill, Func<string, string> answer, Func<bool> dialogs = null)
        {
            bool busy = false, filled = false;
            Step = () =>
            {
                if (dialogs != null && dialogs())
                    return false;
                var wizard = Open<Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard.NewProjectWizard>();
                var tiny = Open<Teldevex.Heureka.BaseLayer.HeurekaForms.CreateForestDBTinyDialog>();
                if (tiny != null)
                    Post(tiny, () => Find<Button>(tiny).Single(b => b.DialogResult == DialogResult.Yes).PerformClick());
                if (Answered(answer) || tiny != null || wizard == null || busy)
                    return false;
                var pages = Find<Crownwood.DotNetMagic.Controls.WizardControl>(wizard).Single();
                var page = pages.WizardPages[pages.SelectedIndex];
                if (pages.SelectedIndex == 0)
                    Find<RadioButton>(wizard).Single(r => r.Text == "Blank project").Checked = true;
                if (pages.SelectedIndex == 1)
                {
                    Find<ComboBox>(wizard).Single(c => c.Name == "locationComboBox").Text = Folder;
                    Find<TextBox>(wizard).Single(t => t.Name == "nameTextBox").Text = name;
                }
                foreach (var choice in Find<RadioButton>(page).Where(r => r.Text == importer))
                    choice.Checked = true;
                string button = Errors.Count > 0 ? "Cancel" : pages.SelectedIndex == pages.WizardPages.Count - 1 ? "Finish" : "Next >";
                if (page.SubTitle != null && page.SubTitle.EndsWith(importer))
                {
                    if (filled)
                        button = "Cancel";
                    else
                        fill(page);
                    filled = true;
                }
                busy = true;
                Post(wizard, () =>
                {
                    Find<Button>(pages).Single(b => b.Text == button).PerformClick();
                    busy = false;
                });
                return false;
            };
            Click(Menu("File"), "newToolStripMenuItem");
            Step = null;
        }

        protected static T Named<T>(Control parent, string name) where T : Control => Find<T>(parent).Single(c => c.Name == name);

        protected static void Press(Control parent, string name) => Named<Button>(parent, name).PerformClick();

        protected string File(string name, params string[] lines)
        {
            var path = Path.Combine(Folder, name);
            System.IO.File.WriteAllLines(path, lines, System.Text.Encoding.GetEncoding("iso-8859-1"));
            return path;
        }

        /// <summary>A root area of the forest database, as an import that makes one leaves it.</summary>
        protected Guid RootArea(string name)
        {
            var area = new AreaEntity { AreaGuid = Guid.NewGuid(), Description = name, IsRoot = true, CreatedDate = DateTime.Now };
            using (var db = ForestDb.CreateForestContext())
            {
                db.Areas.Add(area);
                db.SaveChanges();
            }
            return area.AreaGuid;
        }

        /// <summary>
        /// A root area of stands named so (1 ha each), taken into the project's analysis area as the
        /// user picks areas for it.
        /// </summary>
        protected Area Stands(params string[] names)
        {
            var areaGuid = RootArea("Estate");
            using (var db = ForestDb.CreateForestContext())
            {
                foreach (var name in names)
                    db.TreatmentUnits.Add(new TreatmentUnitEntity { TreatmentUnitGuid = Guid.NewGuid(), AreaGuid = areaGuid, Description = name, Area = 1, CreatedDate = DateTime.Now });
                db.SaveChanges();
            }
            var analysisArea = Projects.ActiveProject.GetItem<AnalysisArea>();
            var area = analysisArea.GetRootAreas().Single();
            analysisArea.Areas.Add(area);
            return area;
        }

        // A 100 m square stand whose west edge lies at x.
        protected static NetTopologySuite.Geometries.Geometry Square(double x) =>
            new DotSpatial.Data.Extent(x, 6600000, x + 100, 6600100).ToPolygon();

        /// <summary>Stands 1-3 in a row with their outlines; stand 4 has none.</summary>
        protected void StandsInARow()
        {
            Stands("1", "2", "3", "4");
            using (var db = ForestDb.CreateForestContext())
            {
                foreach (var unit in db.TreatmentUnits.Where(u => u.Description != "4").ToList())
                    db.GIS_Polygons.Add(new GIS_Polygon { TreatmentUnitGuid = unit.TreatmentUnitGuid, Shape = Square(600000 + 100 * (int.Parse(unit.Description) - 1)) });
                db.SaveChanges();
            }
        }

        /// <summary>
        /// A stand register of these stand objects in the forest database, as the stand register
        /// import leaves it (that import writes through SQL Server's bulk copy only).
        /// </summary>
        protected int Register(string name, params StandObjectEntity[] stands)
        {
            var register = new StandRegisterEntity { Description = name, CreatedDate = DateTime.Now };
            foreach (var stand in stands)
            {
                stand.StandObjectGuid = Guid.NewGuid();
                stand.CreateDate = DateTime.Now;
                register.StandObjects.Add(stand);
            }
            using (var db = ForestDb.CreateForestContext())
            {
                db.StandRegisters.Add(register);
                db.SaveChanges();
            }
            return register.StandRegisterId;
        }
    }
}
