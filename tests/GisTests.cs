using System;
using System.Data;
using System.IO;
using System.Linq;
using DotSpatial.Data;
using DotSpatial.Projections;
using NetTopologySuite.Geometries;
using ProjNet.CoordinateSystems.Transformations;
using Teldevex.Heureka.BaseLayer.GIS;
using Teldevex.Heureka.DomainLayer.GIS.SpatialRelations;
using Teldevex.Heureka.DomainLayer.GIS.UI;
using Teldevex.Heureka.Geoprocessing.Helpers;
using Xunit;

namespace PlanStart.Tests
{
    // Shapefiles and reprojection: the DotSpatial replacement (stubs/DotSpatial) under the
    // program's GIS code (the base layer's GIS, the geoprocessing part's helpers).
    public class GisTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "gis-" + Guid.NewGuid().ToString("N"));

        public GisTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        private static Polygon square(double x, double y, double side) =>
            new Extent(x, y, x + side, y + side).ToPolygon();

        private static FeatureSet stands()
        {
            var fs = new FeatureSet(FeatureType.Polygon) { Projection = KnownCoordinateSystems.Projected.NationalGridsSweden.SWEREF99TM };
            fs.DataTable.Columns.Add("StandId", typeof(int));
            fs.DataTable.Columns.Add("Owner", typeof(string));
            var ids = new[] { 1, 2, 3 };
            foreach (var id in ids)
            {
                var f = fs.AddFeature(square(600000 + 1000 * id, 6600000, 200));
                f.DataRow["StandId"] = id;
                f.DataRow["Owner"] = id == 2 ? "Kyrkan" : "Staten";
            }
            return fs;
        }

        [Fact]
        public void PolygonShapefileIsReadBackAndReprojectedToRt90AndBackAsProjNetDoes()
        {
            var file = Path.Combine(_dir, "stands.shp");
            stands().SaveAs(file, true);

            var read = FeatureSet.OpenFile(file);
            Assert.Equal(FeatureType.Polygon, read.FeatureType);
            Assert.Equal(3, read.Features.Count);
            Assert.Equal("Kyrkan", read.Features[1].DataRow["Owner"]);
            Assert.Equal(3, Convert.ToInt32(read.Features[2].DataRow["StandId"]));
            Assert.Equal(3006, read.Projection.AuthorityCode);

            var sweref = read.Projection;
            var rt90 = KnownCoordinateSystems.Projected.NationalGridsSweden.RT9025gonV;
            var projNet = new CoordinateTransformationFactory()
                .CreateFromCoordinateSystems(sweref.CoordinateSystem, rt90.CoordinateSystem).MathTransform;

            var original = (Polygon)read.Features[0].Geometry;
            var inRt90 = original.Reproject(sweref, rt90);

            // Each edge gives its start, 35 steps and its finish: corner i is point 37 i.
            Assert.Equal(37 * 4, inRt90.Shell.NumPoints);
            for (var i = 0; i < 4; i++)
            {
                var c = original.Shell.GetCoordinateN(i);
                var (x, y) = projNet.Transform(c.X, c.Y);
                var r = inRt90.Shell.GetCoordinateN(37 * i);
                Assert.Equal(x, r.X, 6);
                Assert.Equal(y, r.Y, 6);
                Assert.InRange(r.X, 1400000, 1700000);
            }

            // ProjNET's own numbers for the same densified ring give the area to expect.
            var corners = original.Shell.Coordinates;
            var expectedRing = Enumerable.Range(0, inRt90.Shell.NumPoints).Select(i =>
            {
                Coordinate start = corners[i / 37], end = corners[i / 37 + 1];
                var t = i % 37 / 36.0;
                var (x, y) = projNet.Transform(start.X + (end.X - start.X) * t, start.Y + (end.Y - start.Y) * t);
                return new Coordinate(x, y);
            }).ToArray();
            var expectedArea = new GeometryFactory().CreatePolygon(expectedRing).Area;
            Assert.Equal(expectedArea, inRt90.Area, 3);
            Assert.InRange(inRt90.Area / original.Area, 0.998, 1.002);

            // Back in SWEREF 99 TM the corners are ProjNET's inverse of the RT90 corners, within
            // a few centimetres of where they started (the datum shift's inverse is approximate).
            var projNetBack = new CoordinateTransformationFactory()
                .CreateFromCoordinateSystems(rt90.CoordinateSystem, sweref.CoordinateSystem).MathTransform;
            var back = inRt90.Reproject(rt90, sweref);
            for (var i = 0; i < 4; i++)
            {
                var r = inRt90.Shell.GetCoordinateN(37 * i);
                var (x, y) = projNetBack.Transform(r.X, r.Y);
                var b = back.Shell.GetCoordinateN(37 * 37 * i);
                Assert.Equal(x, b.X, 6);
                Assert.Equal(y, b.Y, 6);
                Assert.True(b.Distance(original.Shell.GetCoordinateN(i)) < 0.05);
            }
            Assert.Equal(original.Area, back.Area, 0);
        }

        [Fact]
        public void SplitMultipolygonsKeepsRowsInStepForSelectionByAttributeAndExtent()
        {
            var fs = stands();
            var parts = new GeometryFactory().CreateMultiPolygon(new[] { square(700000, 6600000, 100), square(700500, 6600000, 100) });
            fs.AddFeature(parts).DataRow["StandId"] = 4;

            fs.SplitMultipolygonsToSinglePolygons();

            Assert.Equal(5, fs.Features.Count);
            Assert.Equal(fs.Features.Count, fs.DataTable.Rows.Count);
            Assert.All(fs.Features, f => Assert.IsType<Polygon>(f.Geometry));
            Assert.Equal(new[] { 1, 2, 3 }, fs.Features.Take(3).Select(f => (int)f.DataRow["StandId"]));
            var kyrkan = fs.SelectByAttribute("Owner = 'Kyrkan'");
            Assert.Same(fs.Features[1], Assert.Single(kyrkan));
            var east = fs.Select(new Extent(700400, 6599000, 701000, 6601000));
            Assert.Equal(700500, east.Single().Geometry.EnvelopeInternal.MinX);
        }

        [Fact]
        public void CommonBorderOfStandPolygonsIsTheLengthOfTheSharedEdgeAndZeroWhereTheyMeetAtACorner()
        {
            var west = new Feature(square(600000, 6600000, 200));
            var east = new Feature(new Extent(600200, 6600050, 600300, 6600150).ToPolygon());
            var corner = new Feature(square(600200, 6600200, 100));
            var apart = new Feature(square(601000, 6600000, 100));

            Assert.Equal(100, CommonBorderCalculator.Calculate(west, east).Value, 6);
            Assert.Equal(0d, CommonBorderCalculator.Calculate(west, corner));
            Assert.Null(CommonBorderCalculator.Calculate(west, corner, true));
            Assert.Null(CommonBorderCalculator.Calculate(west, apart));
        }

        /// <summary>
        /// The program's own SWEREF 99 TM to RT90 conversion (its X the northing, its Y the
        /// easting) lands within a metre of ProjNET's for a point in Sweden.
        /// </summary>
        [Fact]
        public void Sweref99TmPointIsConvertedToTheRt90PointProjNetGives()
        {
            var projNet = new CoordinateTransformationFactory().CreateFromCoordinateSystems(
                KnownCoordinateSystems.Projected.NationalGridsSweden.SWEREF99TM.CoordinateSystem,
                KnownCoordinateSystems.Projected.NationalGridsSweden.RT9025gonV.CoordinateSystem).MathTransform;
            var (east, north) = projNet.Transform(601000, 6600000);

            var rt90 = Teldevex.Heureka.DomainLayer.GIS.Transform.SWEREF99toRT90(new Teldevex.Heureka.DomainLayer.GIS.SWEREF99 { X = 6600000, Y = 601000 });

            Assert.InRange(rt90.X, north - 1, north + 1);
            Assert.InRange(rt90.Y, east - 1, east + 1);
        }

        [Fact]
        public void MaximalCliquesOfSharedLinesLeaveOutStandsThatMeetOnlyAtACorner()
        {
            // Stands 1–2 and 2–3 share a border, 1 and 3 only a corner (border length 0).
            var p = new[] { 1, 2, 3 }.Select(i => new Teldevex.Heureka.DomainLayer.GIS.Data.Polygon(i.ToString(), 1)).ToArray();
            foreach (var (a, b, border) in new[] { (0, 1, 100), (1, 2, 100), (0, 2, 0) })
            {
                p[a].AddNeighbour(p[b], border);
                p[b].AddNeighbour(p[a], border);
            }
            var generator = new MaximalCliquesGenerator(new System.Collections.Generic.SortedDictionary<int, Teldevex.Heureka.DomainLayer.GIS.Data.Polygon>(p.ToDictionary(x => x.Index)));
            generator.Generate();
            Assert.Equal(new[] { "{1, 2}", "{2, 3}" }, generator.Cliques.Select(c => c.ToString()).OrderBy(c => c));
        }

        [Fact]
        public void RegionReaderGivesEachRecordTheNumberOfItsRequestedField()
        {
            var file = Path.Combine(_dir, "region.shp");
            stands().SaveAs(file, true);
            var reader = new Teldevex.Heureka.DomainLayer.GIS.DBase.DBaseReaderRegion();
            var regions = reader.GetData(Path.ChangeExtension(file, ".dbf"),
                new System.Collections.Generic.List<Teldevex.Heureka.DomainLayer.GIS.DBase.DBaseProperty> { new Teldevex.Heureka.DomainLayer.GIS.DBase.DBaseProperty { FieldName = "StandId", FieldType = '~' } });
            Assert.Equal(new[] { 1, 2, 3 }, regions.Select(r => r.Region));
        }

        [Fact]
        public void DBaseInfoHoldsTheAttributesOfTheFileReadLast()
        {
            foreach (var name in new[] { "StandId", "Owner" })
                new Teldevex.Heureka.DomainLayer.GIS.DBase.DBaseInfo { AttributeList = new System.Collections.Generic.List<Teldevex.Heureka.DomainLayer.GIS.DBase.DBaseProperty> { new Teldevex.Heureka.DomainLayer.GIS.DBase.DBaseProperty { FieldName = name } } };
            Assert.Equal("Owner", new Teldevex.Heureka.DomainLayer.GIS.DBase.DBaseInfo().AttributeList.Single().FieldName);
        }

        [Fact]
        public void AnIntegerRangeFilterIsClonedWithItsBounds()
        {
            ICloneable filter = new Teldevex.Heureka.DomainLayer.GIS.MapDataTypes.IntegerMapProperty { MinValue = 2, MaxValue = 5 };
            var copy = (Teldevex.Heureka.DomainLayer.GIS.MapDataTypes.IntegerMapProperty)filter.Clone();
            Assert.NotSame(filter, copy);
            Assert.Equal((2, 5), (copy.MinValue, copy.MaxValue));
        }

        [Fact]
        public void AValueOfAnEnumLongerThanThePaletteIsAddedBackToItsColourClassesWithAColour()
        {
            // A result variable with more values than the 10 palette colours: its last value
            // removed from the dialog's classes and added again.
            var property = typeof(MapPropertyControl).Assembly.GetTypes()
                .Where(t => t.IsDefined(typeof(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnitResultAttribute), false)).OrderBy(t => t.FullName)
                .SelectMany(t => t.GetProperties()).First(p => p.PropertyType.IsEnum && Enum.GetValues(p.PropertyType).Length > MapPropertyControl.rgbColor.Length);
            using (var dialog = new CreateMapPropertyEnumDialog(new System.Collections.Generic.Dictionary<System.Drawing.Color, int>(), new Crownwood.DotNetMagic.Controls.Node(), property, Teldevex.Heureka.DomainLayer.CommonForestModels.TreatmentUnitResultType.Before, MapPropertyControl.rgbColor))
            {
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                object field(string name) => typeof(CreateMapPropertyEnumDialog).GetField(name, flags).GetValue(dialog);
                void call(string name, params object[] args) => typeof(CreateMapPropertyEnumDialog).GetMethod(name, flags).Invoke(dialog, args);
                var grid = (System.Windows.Forms.DataGridView)field("dataGridView1");
                int count = grid.Rows.Count;
                grid.Rows.RemoveAt(count - 1);
                call("fillAvailableEnumsList");
                ((System.Windows.Forms.ComboBox)field("AvailableEnumsComboBox")).SelectedIndex = 0;
                call("addButton_Click", null, EventArgs.Empty);
                Assert.Equal(count, grid.Rows.Count);
                Assert.Contains(grid.Rows[count - 1].Cells[1].Style.BackColor, MapPropertyControl.rgbColor);
            }
        }
    }
}

namespace PlanStart.Tests
{
    using System.Collections.Generic;
    using Microsoft.EntityFrameworkCore;
    using System.Windows.Forms;
    using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
    using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
    using Teldevex.Heureka.DomainLayer.Forest;
    using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
    using Teldevex.Heureka.BaseLayer.Services;
    using Teldevex.Heureka.DomainLayer.GIS.UI;
    using Teldevex.Heureka.DomainLayer.GIS2;
    using Teldevex.Heureka.DomainLayer.Import.GIS.Shape.UI;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;

    // The stand polygons of a shapefile imported onto an area's stands through the main window
    // (File › Import › Shape), for the spatial jobs run on them.
    public abstract class GisHarness : ProgramHarness
    {
        protected GisHarness(Func<Teldevex.Heureka.DomainLayer.Applications.MainFormBase> window = null) : base(window)
        {
        }

        // Clicks the menu item of this name wherever it stands in the main window's menus.
        protected void ClickItem(string name) =>
            Click(Find<MenuStrip>(Form).First(m => m.Visible).Items.OfType<ToolStripMenuItem>().First(m => holds(m, name)), name);

        private static bool holds(ToolStripMenuItem menu, string name) =>
            menu.DropDownItems.OfType<ToolStripMenuItem>().Any(i => i.Name == name || holds(i, name));

        protected string closeMessage(Form box)
        {
            // Mono's message box draws its text itself.
            var text = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
            Post(box, () => box.Close());
            return text;
        }

        // File › New, three stands of an area in its forest database, as a stand register import
        // leaves them, and their polygons imported from a shapefile through File › Import › Shape.
        protected (AnalysisArea, List<TreatmentUnitEntity>) importStands()
        {
            var project = NewProject("Gis");
            var analysisArea = project.GetItem<AnalysisArea>();
            var units = new[] { "1", "2", "3" }.Select(id => new TreatmentUnitEntity { TreatmentUnitGuid = Guid.NewGuid(), Description = id }).ToList();
            using (var db = analysisArea.ForestDb.CreateForestContext())
            {
                var area = new AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Area" };
                units.ForEach(area.TreatmentUnits.Add);
                db.Areas.Add(area);
                db.SaveChanges();
            }
            analysisArea.AddAreas(analysisArea.GetRootAreas());

            // Stands 1 and 2 are 100 m squares side by side; stand 3 lies apart.
            var file = Path.Combine(Folder, "stands.shp");
            var fs = new FeatureSet(FeatureType.Polygon) { Projection = KnownCoordinateSystems.Projected.NationalGridsSweden.SWEREF99TM };
            fs.DataTable.Columns.Add("StandId", typeof(string));
            foreach (var (id, x) in new[] { ("1", 600000), ("2", 600100), ("3", 601000) })
                fs.AddFeature(new Extent(x, 6600000, x + 100, 6600100).ToPolygon()).DataRow["StandId"] = id;
            fs.SaveAs(file, true);

            // Mono's file dialog rewrites ~/.recently-used without truncating it: once the list
            // shrinks, the file keeps a broken tail and every later Open fails on it.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".recently-used"));
            string told = null;
            bool chosen = false, sent = false, busy = false;
            Step = () =>
            {
                if (Errors.Count > 0)
                    return true;
                var box = MessageBox();
                var dialog = Open<ImportFromShapeDialog>();
                var files = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f != dialog && Find<Button>(f).Any(b => b.Text.Replace("&", "") == "Open"));
                if (box != null)
                {
                    told = closeMessage(box);
                    return true;
                }
                // Answered once it lists the folder: Mono's folder reader fails on a dialog closed before.
                if (files != null && !busy && Find<ListView>(files).Any(l => l.Items.Count > 0))
                {
                    busy = true;
                    Post(files, () =>
                    {
                        Find<ComboBox>(files).Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = "stands.shp";
                        Find<Button>(files).Single(b => b.Text.Replace("&", "") == "Open").PerformClick();
                        busy = false;
                    });
                }
                else if (dialog != null && files == null && !sent)
                {
                    var keys = Find<CheckedListBox>(dialog).Single();
                    if (!chosen)
                    {
                        chosen = true;
                        // Mono's file dialog opens on the Desktop folder, which this machine lacks.
                        ((OpenFileDialog)dialog.GetType().GetField("openFileDialog1", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialog)).InitialDirectory = Folder;
                        Post(dialog, () => Find<Button>(dialog).Single(b => b.Name == "_selectFileButton").PerformClick());
                    }
                    else if (keys.Items.Count > 0)
                    {
                        sent = true;
                        keys.SetItemChecked(keys.Items.IndexOf("StandId"), true);
                        Post(dialog, () => Find<Button>(dialog).Single(b => b.Name == "_okButton").PerformClick());
                    }
                }
                return false;
            };
            ClickItem("_importShapeToolStripMenuItem");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Contains("3 polygons imported", told);
            return (analysisArea, units);
        }

        // A plot of ten trees under each stand, old spruce but under the stands named (young pine),
        // each stand a hectare, and every stand of the area chosen.
        protected static void plant(AnalysisArea analysisArea, params string[] young)
        {
            using (var db = analysisArea.ForestDb.CreateForestContext())
            {
                foreach (var unit in db.TreatmentUnits.ToList())
                {
                    bool old = !young.Contains(unit.Description);
                    var plot = new ReferenceUnitEntity { ReferenceUnitGuid = Guid.NewGuid(), PlotArea = 100f, Latitude = 63, Altitude = 300, SiteIndex = 26, MeanAgeTotal = old ? 60 : 15,
                        Date = DateOnly.FromDateTime(new DateTime(2024, 6, 1)), CreatedDate = DateTime.Now };
                    for (int i = 0; i < 10; i++)
                        plot.Trees.Add(new TreeEntity { TreeGuid = Guid.NewGuid(), SpeciesCode = old ? 20 : 10, Diameter = old ? 20 + i : 4, Height = old ? 18 + 0.5 * i : 4, Age = old ? 60 : 15, OriginalId = i });
                    db.ReferenceUnits.Add(plot);
                    unit.Area = 1f;
                    unit.Date = plot.Date;
                    db.Add(new CellEntity { CellGuid = Guid.NewGuid(), TreatmentUnitGuid = unit.TreatmentUnitGuid, ReferenceUnitGuid = plot.ReferenceUnitGuid, DirectCountyCode = 5 });
                }
                db.SaveChanges();
            }
            foreach (var area in analysisArea.Areas)
                area.SelectTreatmentUnits(area.AllTreatmentUnits);
            // The legal minimum final felling ages are not among the program's files: the user's own.
            Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault((Teldevex.Heureka.DomainLayer.ProjectHandling.Project)Service<Teldevex.Heureka.BaseLayer.Projects.IProjectService>.Get().ActiveProject)
                .GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentModelControlTable>().MinFinalFellingAges = new SpeciesIntCollection(70);
        }

        // The chosen stands simulated over the periods, the properties given stored, as the
        // program saves a simulation with its optimization (each stand's first program).
        protected Teldevex.Heureka.DomainLayer.ResultHandling.Simulation simulate(AnalysisArea analysisArea, int periods, params ResultProperty[] properties)
        {
            var project = (Teldevex.Heureka.DomainLayer.ProjectHandling.Project)Projects.ActiveProject;
            analysisArea.PlanningHorizon = periods;
            var creator = new Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling.SimulationCreatorWorker(Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration.GetResultConfiguration(project).SimulationManager,
                Teldevex.Heureka.DomainLayer.ResultHandling.SimulationType.Strategic, properties.GroupBy(p => p.Property.DeclaringType).ToDictionary(g => g.Key, g => (IList<ResultProperty>)g.ToList()), "Simulated");
            creator.DoWork();
            // In the progress dialog's worker, as the program runs it: the parallel units write to the
            // output window, which waits for the window's thread.
            using (var progress = new Teldevex.Heureka.BaseLayer.HeurekaForms.ProgressForm(new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TreatmentProgramManager(project, analysisArea, creator.Simulation)))
                Assert.True(progress.ShowDialog(Form) == System.Windows.Forms.DialogResult.OK, progress.Error?.ToString());
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            return creator.Simulation;
        }
    }

    // The spatial jobs as a user runs them in PlanStart: Tools › Update shape border, the stand
    // neighbourhood, the stands' circumference and the map on the imported stands.
    public class GisProgramTests : GisHarness
    {
        [Fact]
        public void ImportedStandPolygonsGiveTheAdjacentStandsTheBorderTheyShareAndTheirNeighbourhood()
        {
            var (analysisArea, units) = importStands();

            // The run, the counts it shows and Close in one go: after a ProgressForm has run,
            // Mono's timers no longer tick in the dialog's loop.
            string counted = null;
            Step = () =>
            {
                var dialog = Open<UpdateNeighbourBorder>();
                if (dialog == null)
                    return false;
                Post(dialog, () =>
                {
                    Find<Button>(dialog).Single(b => b.Name == "_okButton").PerformClick();
                    counted = string.Join(" ", Find<Label>(dialog).Select(l => l.Text));
                    Find<Button>(dialog).Single(b => b.Name == "_cancelButton").PerformClick();
                });
                return true;
            };
            ClickItem("_updateShapeBorderToolStripMenuItem");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Contains("3 polygons, 2 neighbours", counted);
            using (var db = analysisArea.ForestDb.CreateForestContext())
            {
                var borders = db.TreatmentUnitNeighbours.ToList();
                Assert.Equal(2, borders.Count);
                Assert.All(borders, b => Assert.Equal(100, b.CommonBorderLength));
                Assert.Contains(borders, b => b.TreatmentUnitGuid == units[0].TreatmentUnitGuid && b.TreatmentUnitNeighbourGuid == units[1].TreatmentUnitGuid);
            }

            // The stand neighbourhood the optimization models read: within 50 m of stand 1 lies half
            // of stand 2 (0.5 ha), and the other way round; stand 3 is too far.
            var neighbourhood = new StandNeighbourhoodCommand(analysisArea.ForestDb, analysisArea, 50);
            Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(neighbourhood);
            Assert.True(neighbourhood.Completed);
            using (var db = analysisArea.ForestDb.CreateForestContext())
            {
                var near = db.StandNeighbourhoods.ToList();
                Assert.Equal(2, near.Count);
                // Found by the database, as the forest database keeps its ids.
                Assert.Equal(units[1].TreatmentUnitGuid, db.StandNeighbourhoods.Single(n => n.TreatmentUnitGuid == units[0].TreatmentUnitGuid).TreatmentUnitInRadiusGuid);
                Assert.All(near, n => Assert.Equal(0.5, n.Area.Value, 3));
            }

            // Saved, so that leaving the program asks nothing.
            ClickItem("saveToolStripMenuItem");
        }

        [Fact]
        public void TheCircumferenceOfEachImportedStandIsMeasuredAndStored()
        {
            var (analysisArea, units) = importStands();
            // As the optimization model's circumference parameter runs it, on the area's stands.
            var circumference = new CircumferenceCommand(analysisArea.ForestDb, units.Select(u => u.TreatmentUnitGuid));
            Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(circumference);
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.False(circumference.Cancelled);
            using (var db = analysisArea.ForestDb.CreateForestContext())
            {
                Assert.Equal(units.Select(u => u.TreatmentUnitGuid).OrderBy(g => g), db.TreatmentUnitCircumferences.Select(c => c.TreatmentUnitGuid).ToList().OrderBy(g => g));
                Assert.All(db.TreatmentUnitCircumferences, c => Assert.Equal(400f, c.Circumference));
            }
            ClickItem("saveToolStripMenuItem");
        }

        [Fact]
        public void CliquesAndClustersAreFoundOnTheStandsAfterTheAdjacenciesTheyAskFor()
        {
            var (analysisArea, units) = importStands();
            // Tools › Find cliques and clusters: OK on its limits, OK to the question whether to
            // find the adjacencies first, then its counts.
            string told = null;
            bool sent = false;
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                {
                    var text = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
                    if (text.Contains("found."))
                        told = closeMessage(box);
                    else
                        Post(box, () => Find<Button>(box).Single(b => b.Text.Replace("&", "") == "OK").PerformClick());
                    return told != null;
                }
                var dialog = Open<CliquesAndClustersDialog>();
                if (dialog != null && !sent)
                {
                    sent = true;
                    Post(dialog, () => Find<Button>(dialog).Single(b => b.Name == "_okButton").PerformClick());
                }
                return false;
            };
            ClickItem("_findCliquesAndClustersToolStripMenuItem");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            // The one clique is the two adjacent stands (a lone stand is none); the clusters are each
            // stand alone and the two together.
            Assert.Equal("1 maximal cliques and 4 harvest clusters found.", told);
            using (var db = analysisArea.ForestDb.CreateForestContext())
            {
                Assert.Equal(2, db.TreatmentUnitNeighbours.Count());
                Assert.Equal(new[] { units[0].TreatmentUnitGuid, units[1].TreatmentUnitGuid }.OrderBy(g => g), db.Cliques.Select(c => c.TreatmentUnitGuid).ToList().OrderBy(g => g));
                Assert.Equal(new[] { 1, 1, 1, 2 }, db.HarvestClusters.ToList().GroupBy(c => c.HarvestClusterGuid).Select(g => g.Count()).OrderBy(n => n));
            }
            ClickItem("saveToolStripMenuItem");
        }

        [Fact]
        public void TheMapOfTheInitialStateIsExportedToAShapefileAFeatureAStand()
        {
            var (analysisArea, units) = importStands();
            var project = (Teldevex.Heureka.DomainLayer.ProjectHandling.Project)Projects.ActiveProject;
            plant(analysisArea);
            var state = Service<Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling.InitialStateManager>.Get();
            state.SetProject(project);
            new Teldevex.Heureka.DomainLayer.ResultHandling.UI.GenerateInitialStateCommand(state, null, false, false).Do();
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));

            // The map of the initial state; its export button, the file typed in its dialog.
            var file = Path.Combine(Folder, "export.shp");
            Step = () =>
            {
                var reproject = Open<ReprojectDialog>();
                if (reproject != null)
                {
                    Find<RadioButton>(reproject).Single(r => r.Text.StartsWith("Reproject the map")).Checked = true;
                    Post(reproject, () => Find<Button>(reproject).Single(b => b.Text == "OK").PerformClick());
                    return false;
                }
                var dialog = Open<ExportMapDialog>();
                if (dialog == null)
                    return false;
                // The stands' volume ticked among the initial state's forest data.
                IEnumerable<Crownwood.DotNetMagic.Controls.Node> nodes(Crownwood.DotNetMagic.Controls.NodeCollection list) =>
                    list.Cast<Crownwood.DotNetMagic.Controls.Node>().SelectMany(n => new[] { n }.Concat(nodes(n.Nodes)));
                nodes(Find<Crownwood.DotNetMagic.Controls.TreeControl>(dialog).Single().Nodes)
                    .First(n => n.Tag is System.Reflection.PropertyInfo p && p.Name == "Volume" && p.DeclaringType.Name == "ForestData").Checked = true;
                Find<TextBox>(dialog).Single(t => t.Name == "_outputFolderTextBox").Text = file;
                Post(dialog, () => Find<Button>(dialog).Single(b => b.Name == "_okButton").PerformClick());
                return true;
            };
            using (var window = new System.Windows.Forms.Form { Width = 800, Height = 600 })
            using (var map = new MapControlSingle(state) { Dock = DockStyle.Fill })
            {
                window.Controls.Add(map);
                window.Show();
                var heurekaMap = Find<HeurekaMap>(map).Single();
                var until = DateTime.Now.AddSeconds(30);
                while (!heurekaMap.Layers.OfType<DotSpatial.Controls.MapPolygonLayer>().Any() && DateTime.Now < until)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Find<ToolStrip>(map).SelectMany(t => t.Items.OfType<ToolStripButton>()).Single(b => b.ToolTipText == "Export map").PerformClick();
            }
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            var exported = FeatureSet.OpenFile(file);
            // A feature a stand, its square, its id and the volume its initial state holds.
            Assert.Equal(3, exported.Features.Count);
            var volume = exported.DataTable.Columns.Cast<DataColumn>().Single(c => c.ColumnName.StartsWith("V (")).ColumnName;
            using (var db = analysisArea.ForestDb.CreateForestContext())
                Assert.All(exported.Features, f =>
                {
                    Assert.Equal(100 * 100, f.Geometry.Area, 6);
                    var guid = new Guid(f.DataRow["GUID"].ToString());
                    Assert.Contains(guid, units.Select(u => u.TreatmentUnitGuid));
                    Assert.Equal(db.InitialState_ForestData.Single(d => d.TreatmentUnitGuid == guid).Volume.Value, Convert.ToDouble(f.DataRow[volume]), 2);
                });
            ClickItem("saveToolStripMenuItem");
        }

        // A stand chosen on the map, then a draw with no stands left to show (none of the area's
        // stands chosen any more): the map is left without a stands layer.
        [Fact]
        public void AMapWithAChosenStandDrawsNoStandsWhenNoneAreLeftToShow()
        {
            var (analysisArea, units) = importStands();
            plant(analysisArea);
            var state = Service<Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling.InitialStateManager>.Get();
            state.SetProject((Teldevex.Heureka.DomainLayer.ProjectHandling.Project)Projects.ActiveProject);
            new Teldevex.Heureka.DomainLayer.ResultHandling.UI.GenerateInitialStateCommand(state, null, false, false).Do();
            Step = () =>
            {
                var reproject = Open<ReprojectDialog>();
                if (reproject == null)
                    return false;
                Post(reproject, () => Find<Button>(reproject).Single(b => b.Text == "OK").PerformClick());
                return true;
            };
            using (var window = new System.Windows.Forms.Form { Width = 800, Height = 600 })
            using (var map = new MapControlSingle(state) { Dock = DockStyle.Fill })
            {
                window.Controls.Add(map);
                window.Show();
                var heurekaMap = Find<HeurekaMap>(map).Single();
                var until = DateTime.Now.AddSeconds(30);
                while (!heurekaMap.Layers.OfType<DotSpatial.Controls.MapPolygonLayer>().Any() && DateTime.Now < until)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                heurekaMap.SelectFeature(units[0].TreatmentUnitGuid, false, true);

                heurekaMap.DrawPolygons(new List<Teldevex.Heureka.DomainLayer.GIS.TreatmentUnitPolygon>(), Teldevex.Heureka.DomainLayer.GIS2.RedrawCause.PolygonsChanged);

                Assert.Empty(heurekaMap.Layers.OfType<DotSpatial.Controls.MapPolygonLayer>());
            }
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            ClickItem("saveToolStripMenuItem");
        }

        [Fact]
        public void TheMapOfTheAnalysisAreaDrawsItsStandsZoomsPansAndColoursThemByTheirSimulatedRegenerationSpecies()
        {
            var (analysisArea, units) = importStands();
            // Stands 1 and 3 of old spruce, stand 2 of young pine, chosen and simulated: the species
            // each regenerates with (its site index species) is stored with the result's forest data.
            plant(analysisArea, "2");
            simulate(analysisArea, 1, new ResultProperty(typeof(ForestData).GetProperty("RegenerationSpecies"), TreatmentUnitResultType.Before));
            // The stands are in SWEREF 99 TM; asked, the map takes on their coordinate system.
            Step = () =>
            {
                var reproject = Open<ReprojectDialog>();
                if (reproject == null)
                    return false;
                Find<RadioButton>(reproject).Single(r => r.Text.StartsWith("Reproject the map")).Checked = true;
                Post(reproject, () => Find<Button>(reproject).Single(b => b.Text == "OK").PerformClick());
                return true;
            };
            // The map the result views open, on the project's analysis area.
            using (var window = new System.Windows.Forms.Form { Width = 800, Height = 600 })
            using (var map = new MapControlSingle(ResultType.Simulation) { Dock = DockStyle.Fill })
            {
                window.Controls.Add(map);
                window.Show();
                var heurekaMap = Find<HeurekaMap>(map).Single();
                var until = DateTime.Now.AddSeconds(30);
                while (!heurekaMap.Layers.OfType<DotSpatial.Controls.MapPolygonLayer>().Any() && DateTime.Now < until)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
                var stands = heurekaMap.Layers.OfType<DotSpatial.Controls.MapPolygonLayer>().Single();
                Assert.Equal(3, stands.DataSet.Features.Count);
                Assert.Equal(units.Select(u => u.TreatmentUnitGuid).OrderBy(g => g),
                    stands.DataSet.Features.Select(f => (Guid)f.DataRow["Guid"]).OrderBy(g => g));
                Assert.Equal(100 * 100, stands.DataSet.Features[0].Geometry.Area, 6);
                // Each is drawn as a chosen stand (no colour class yet).
                Assert.All(stands.DataSet.Features, f => Assert.Equal(0, Convert.ToInt32(f.DataRow["CurrentCategory"])));

                heurekaMap.ZoomMapToFitWindow();
                Assert.True(heurekaMap.ViewExtents.Contains(new Extent(600000, 6600000, 601100, 6600100)));
                Assert.True(heurekaMap.ViewExtents.Width < 5000);

                // Pan, then a drag 100 pixels right and 50 down: the point taken stays under the
                // mouse, the view the same size.
                Find<ToolStrip>(map).SelectMany(t => t.Items.OfType<ToolStripButton>()).Single(b => b.Text == "Pan").PerformClick();
                double width = heurekaMap.ViewExtents.Width, height = heurekaMap.ViewExtents.Height;
                var taken = heurekaMap.PixelToProj(new System.Drawing.Point(200, 200));
                foreach (var (handler, x, y) in new[] { ("OnMouseDown", 200, 200), ("OnMouseMove", 300, 250), ("OnMouseUp", 300, 250) })
                    typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(heurekaMap, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
                var under = heurekaMap.PixelToProj(new System.Drawing.Point(300, 250));
                Assert.Equal(taken.X, under.X, 6);
                Assert.Equal(taken.Y, under.Y, 6);
                Assert.Equal(width, heurekaMap.ViewExtents.Width, 6);
                Assert.Equal(height, heurekaMap.ViewExtents.Height, 6);

                // The simulation is shown; its regeneration species chosen among the variables and
                // given the colour classes its dialog offers (OK): each species' stands in its colour.
                Step = () =>
                {
                    var dialog = Open<CreateMapPropertyEnumDialog>();
                    if (dialog == null)
                        return false;
                    Post(dialog, () => Find<Button>(dialog).Single(b => b.Name == "okButton").PerformClick());
                    return true;
                };
                var variables = Find<MapPropertyControl>(map).Single();
                IEnumerable<Crownwood.DotNetMagic.Controls.Node> nodes(Crownwood.DotNetMagic.Controls.NodeCollection list) =>
                    list.Cast<Crownwood.DotNetMagic.Controls.Node>().SelectMany(n => new[] { n }.Concat(nodes(n.Nodes)));
                var tree = Find<Crownwood.DotNetMagic.Controls.TreeControl>(variables).Single();
                tree.SelectedNode = nodes(tree.Nodes).Single(n => n.Tag is System.Reflection.PropertyInfo p && p.Name == "RegenerationSpecies");
                Find<ToolStrip>(variables).Single().Items[0].PerformClick();
                // The map draws its stands as a new layer.
                until = DateTime.Now.AddSeconds(30);
                while (!(stands = heurekaMap.Layers.OfType<DotSpatial.Controls.MapPolygonLayer>().Single()).DataSet.Features.All(f => Convert.ToInt32(f.DataRow["CurrentCategory"]) > 0) && DateTime.Now < until)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
                var colour = stands.DataSet.Features.ToDictionary(f => (Guid)f.DataRow["Guid"], f => ((DotSpatial.Symbology.PolygonScheme)stands.Symbology).Categories
                    .Single(c => c.FilterExpression == "[CurrentCategory] = " + f.DataRow["CurrentCategory"]).GetColor());
                // The dialog's palette in the order of the species: unknown red, pine blue, spruce green.
                Assert.Equal(System.Drawing.Color.Green.ToArgb(), colour[units[0].TreatmentUnitGuid].ToArgb());
                Assert.Equal(System.Drawing.Color.Blue.ToArgb(), colour[units[1].TreatmentUnitGuid].ToArgb());
                Assert.Equal(System.Drawing.Color.Green.ToArgb(), colour[units[2].TreatmentUnitGuid].ToArgb());
            }
            ClickItem("saveToolStripMenuItem");
        }

        [Fact]
        public void TextPastedIntoTheMapsTransparencyBoxThatIsNoWholeNumberEmptiesTheBox()
        {
            NewProject("Map");
            // Only typing is filtered: a lone sign pasted into the background transparency box
            // empties it, and a percentage is shown clamped as a number.
            using (var map = new HeurekaMap(false))
            {
                var background = map.GetCustomToolStripItems().OfType<ToolStripTextBox>().Last();
                background.Text = "-";
                Assert.Equal(string.Empty, background.Text);
                background.Text = "140%";
                Assert.Equal("100", background.Text);
            }
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
        }
    }

    // The clone area job of ExtendedMainForm (Data management › Clone area) on the imported stands.
    public class GisDataManagementTests : GisHarness
    {
        public GisDataManagementTests() : base(() => new Teldevex.Heureka.ApplicationLayer.Common.ExtendedMainForm())
        {
        }

        [Fact]
        public void CloningTheAreaSplitsEachStandIntoItsProductivePartAndItsPatchAndASetAsideFollowsItsParent()
        {
            var (analysisArea, units) = importStands();
            var project = (Teldevex.Heureka.DomainLayer.ProjectHandling.Project)Projects.ActiveProject;
            // The stands of a stand register, a hectare each with a plot of one tree, and a fifth
            // of each set aside in the domain settings; stand 3 is set aside within stand 2, as Import
            // retention patches writes it.
            using (var db = analysisArea.ForestDb.CreateForestContext())
            {
                db.StandRegisters.Add(new StandRegisterEntity { StandRegisterId = 1, Description = "Register", CreatedDate = DateTime.Now });
                foreach (var unit in db.TreatmentUnits.ToList())
                {
                    var stand = new StandObjectEntity { StandObjectGuid = Guid.NewGuid(), StandId = unit.Description, StandRegisterId = 1, CountyCode = 5, ManagementClass = 1, CreateDate = DateTime.Now };
                    db.Add(stand);
                    var plot = new ReferenceUnitEntity { ReferenceUnitGuid = Guid.NewGuid(), PlotArea = 100f, Date = DateOnly.FromDateTime(new DateTime(2024, 6, 1)), CreatedDate = DateTime.Now };
                    plot.Trees.Add(new TreeEntity { TreeGuid = Guid.NewGuid(), SpeciesCode = 20, Diameter = 20, Height = 18, Age = 60 });
                    db.ReferenceUnits.Add(plot);
                    db.Add(new CellEntity { CellGuid = Guid.NewGuid(), TreatmentUnitGuid = unit.TreatmentUnitGuid, ReferenceUnitGuid = plot.ReferenceUnitGuid, DirectCountyCode = 5 });
                    unit.StandObjectGuid = stand.StandObjectGuid;
                    unit.Area = 1f;
                    unit.AreaFactor = 1;
                }
                db.TreatmentUnits.Single(u => u.Description == "3").SetAsideWithinTreatmentUnit = units[1].TreatmentUnitGuid;
                db.SaveChanges();
            }
            Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(project, Teldevex.Heureka.BaseLayer.ConfigurationHandling.ControlCategoryType.DomainSettingsCategory)
                .GetControlTable<Teldevex.Heureka.DomainLayer.NatureConservation.NatureConservationControlTable>().AreaProportion = 0.2;

            // Data management › Clone area: the copy's name, its set-asides' management class NO, OK.
            bool sent = false;
            string told = null;
            Step = () =>
            {
                var box = MessageBox();
                var dialog = Open<CloneAreaWithNCUnitsDialog>();
                if (box != null || Errors.Count > 0)
                {
                    // A message or an error means no copy: the dialog stays open for another try.
                    told = box == null ? null : closeMessage(box);
                    Post(dialog, () => dialog.Close());
                    return true;
                }
                if (dialog != null && !sent)
                {
                    sent = true;
                    Find<TextBox>(dialog).Single().Text = "Copy";
                    Find<CheckBox>(dialog).Single().Checked = true;
                    Post(dialog, () => Find<Button>(dialog).Single(b => b.Text == "OK").PerformClick());
                }
                return sent && dialog == null;
            };
            ClickItem("_cloneAreaToolStripMenuItem");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Null(told);
            using (var db = analysisArea.ForestDb.CreateForestContext())
            {
                var copy = db.Areas.Single(a => a.Description == "Copy");
                var split = db.TreatmentUnits.Where(u => u.AreaGuid == copy.AreaGuid).Include(u => u.GIS_Polygon).Include(u => u.StandObject).ToList();
                Assert.Equal(5, split.Count);
                // The set-aside is copied whole, within the copy of the productive part of stand 2.
                var setAside = split.Single(u => u.Description == "3");
                Assert.Equal(1f, setAside.Area);
                Assert.Equal(split.Single(u => u.Description == "2").TreatmentUnitGuid, setAside.SetAsideWithinTreatmentUnit);
                foreach (var unit in units.Take(2))
                {
                    var productive = split.Single(u => u.Description == unit.Description);
                    var patch = split.Single(u => u.Description == unit.Description + "_NC");
                    Assert.Equal(0.8f, productive.Area, 4);
                    Assert.Equal(0.2f, patch.Area, 4);
                    Assert.Equal(productive.TreatmentUnitGuid, patch.SetAsideWithinTreatmentUnit);
                    // The patch is cut out of the stand's square (a fifth of it, to the cutter's
                    // tolerance): together they are the square.
                    Assert.Equal(0.2, patch.GIS_Polygon.Shape.Area / 10000, 2);
                    Assert.Equal(0.8, productive.GIS_Polygon.Shape.Area / 10000, 2);
                    Assert.Equal(10000, patch.GIS_Polygon.Shape.Union(productive.GIS_Polygon.Shape).Area, 6);
                    Assert.Equal(0, patch.StandObject.ManagementClass);
                    Assert.Equal(1, productive.StandObject.ManagementClass);
                    // Both parts stand on one copy of the stand's plot.
                    var plots = db.Cells.Where(c => c.TreatmentUnitGuid == productive.TreatmentUnitGuid || c.TreatmentUnitGuid == patch.TreatmentUnitGuid).Select(c => c.ReferenceUnitGuid).ToList();
                    Assert.Equal(2, plots.Count);
                    Assert.Equal(1, db.Trees.Count(t => t.ReferenceUnitGuid == plots.Distinct().Single()));
                }
                Assert.Equal(6, db.ReferenceUnits.Count());
                // The source stands stay as they were.
                Assert.Equal(3, db.TreatmentUnits.Count(u => u.AreaGuid != copy.AreaGuid));
            }
            ClickItem("saveToolStripMenuItem");
        }
    }
}
