using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotSpatial.Data;
using DotSpatial.Projections;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.DomainLayer.GIS2;
using Teldevex.Heureka.Geoprocessing.BufferZones;
using Teldevex.Heureka.Geoprocessing.UI.BufferZones;
using Teldevex.Heureka.Geoprocessing.UI.Helpers;
using Xunit;

namespace PlanStart.Tests
{
    // Shapefiles of lines and polygons written at the same time from two threads come out with
    // too few dBASE records (NetTopologySuite.IO.Esri.Shapefile 1.2.0), so these run alone.
    [CollectionDefinition(nameof(GeoprocessingTests), DisableParallelization = true)]
    public class GeoprocessingCollection
    {
    }

    // The buffer-zone split of the geoprocessing part: stands beside a stream are cut into an edge zone and the rest,
    // and the stand register follows with new ids and areas in proportion.
    [Collection(nameof(GeoprocessingTests))]
    public class GeoprocessingTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "geoprocessing-" + Guid.NewGuid().ToString("N"));
        private static readonly ProjectionInfo sweref = KnownCoordinateSystems.Projected.NationalGridsSweden.SWEREF99TM;

        public GeoprocessingTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        internal static FeatureSet stands(params double[] westEdges)
        {
            var fs = new FeatureSet(FeatureType.Polygon) { Projection = sweref };
            fs.DataTable.Columns.Add("StandId", typeof(string));
            for (int i = 0; i < westEdges.Length; i++)
                fs.AddFeature(new Extent(westEdges[i], 6600000, westEdges[i] + 100, 6600100).ToPolygon()).DataRow["StandId"] = (i + 1).ToString();
            return fs;
        }

        // A stream running north along x = 600100, or the x given.
        internal static FeatureSet stream(string blueClass = null, double x = 600100)
        {
            var fs = new FeatureSet(FeatureType.Line) { Projection = sweref };
            fs.DataTable.Columns.Add("BlueClass", typeof(string));
            var line = new GeometryFactory().CreateLineString(new[] { new Coordinate(x, 6599900), new Coordinate(x, 6600200) });
            fs.AddFeature(line).DataRow["BlueClass"] = blueClass;
            return fs;
        }

        [Fact]
        public void StandBesideStreamIsSplitIntoEdgeZoneAndRestAndTheRegisterAreasFollow()
        {
            stands(600000, 601000).SaveAs(Path.Combine(_dir, "stands.shp"), true);
            stream().SaveAs(Path.Combine(_dir, "stream.shp"), true);
            var csv = Path.Combine(_dir, "register.csv");
            File.WriteAllLines(csv, new[] { "StandId;Layer;ProdArea;TotalArea", "1;1;2.0;2.5", "2;1;1.0;1.0" });

            var manager = new HeurekaBufferManager(new List<BufferFileItem> { new BufferFileItem(true, Path.Combine(_dir, "stream.shp"), 20) },
                FeatureSet.OpenFile(Path.Combine(_dir, "stands.shp")), csv, "StandId", _dir, 10);
            manager.Execute();

            var rows = File.ReadAllLines(manager.OutputCsvFileName).Skip(1).Select(l => l.Split(';')).ToDictionary(r => r[0]);
            // 20 m of the 100 m stand lie within the buffer: 0.2 of its areas; the far stand is left.
            Assert.Equal(new[] { "1", "1_BZ_1", "2" }, rows.Keys.OrderBy(k => k));
            Assert.Equal(0.4, double.Parse(rows["1_BZ_1"][2]), 6);
            Assert.Equal(0.5, double.Parse(rows["1_BZ_1"][3]), 6);
            Assert.Equal(1.6, double.Parse(rows["1"][2]), 6);
            Assert.Equal(new[] { "1", "2" }, new[] { rows["1_BZ_1"][4], rows["1_BZ_1"][5] });
            Assert.Equal("3", rows["1"][5]);
            Assert.Equal(new[] { "2", "1", "1.0" }, rows["2"].Take(3));
        }

        [Fact]
        public void BufferLayerMissingItsIndexFileStopsTheRun()
        {
            stands(600000).SaveAs(Path.Combine(_dir, "stands.shp"), true);
            stream().SaveAs(Path.Combine(_dir, "stream.shp"), true);
            File.Delete(Path.Combine(_dir, "stream.shx"));
            var csv = Path.Combine(_dir, "register.csv");
            File.WriteAllLines(csv, new[] { "StandId;Layer;ProdArea", "1;1;2.0" });
            var manager = new HeurekaBufferManager(new List<BufferFileItem> { new BufferFileItem(true, Path.Combine(_dir, "stream.shp"), 20) },
                FeatureSet.OpenFile(Path.Combine(_dir, "stands.shp")), csv, "StandId", _dir, 10);
            var args = new System.ComponentModel.DoWorkEventArgs(0);
            manager.Execute(this, args);
            Assert.Equal(false, args.Result);
            Assert.False(File.Exists(manager.OutputCsvFileName));
        }

        [Fact]
        public void RemainderUnderTheMinimumAreaLeavesTheWholeStandAsEdgeZone()
        {
            var zone = new FeatureSet(FeatureType.Polygon) { Projection = sweref };
            zone.AddFeature(new Extent(600000, 6600000, 600099.95, 6600100).ToPolygon());

            var result = new BufferSplitter(zone, stands(600000), "StandId", 10).Execute();

            var f = result.Features.Single();
            Assert.Equal(10000, f.Geometry.Area, 6);
            Assert.Equal((int)BufferType.IsBorderZone, f.DataRow[BufferSplitter.BUFFERTYPE_FIELD_NAME]);
            Assert.Equal(1.0, (double)f.DataRow[BufferSplitter.PROP_ORIGINAL_AREA_FIELD_NAME], 6);
        }

        // The zone overlaps the stand's east 20 m and touches its west edge: the intersection holds
        // a polygon and a line.
        [Fact]
        public void StandOverlappingTheZoneAndTouchingItElsewhereIsSplit()
        {
            var zone = new FeatureSet(FeatureType.Polygon) { Projection = sweref };
            zone.AddFeature(new GeometryFactory().CreateMultiPolygon(new[] { new Extent(600080, 6600000, 600120, 6600100).ToPolygon(), new Extent(599950, 6600000, 600000, 6600100).ToPolygon() }));

            var result = new BufferSplitter(zone, stands(600000), "StandId", 10).Execute();

            Assert.Equal(new[] { 2000.0, 8000.0 }, result.Features.Select(f => Math.Round(f.Geometry.Area)).OrderBy(a => a));
        }

        [Fact]
        public void BlueClassLayerBuffersEachWaterByItsClassWidth()
        {
            var item = new BlueClassBufferFileItem(true, "water.shp", "BlueClass", "None") { FeatureSet = stream("VS") };

            var buffer = new BlueClassBufferCreator(item, stands(600000)).Run();

            // VS is buffered 30 m by default: a strip 60 m wide along the 300 m stream.
            var area = buffer.Features.Sum(f => f.Geometry.Area);
            Assert.InRange(area, 60 * 300, 60 * 300 + Math.PI * 30 * 30);
            Assert.Equal((int)BlueTargetClassEnum.VS, Convert.ToInt32(buffer.Features[0].DataRow[BlueClassBufferCreator.COLNAME_BLUETARGET]));
        }

        // Each layer numbers its features from 0: both streams' buffers make the zone.
        [Fact]
        public void ZoneHoldsTheBuffersOfEveryLayer()
        {
            var layers = new List<BufferFileItem> { new BufferFileItem(true, "east.shp", 20) { FeatureSet = stream() }, new BufferFileItem(true, "west.shp", 20) { FeatureSet = stream(x: 600000) } };

            var zone = new BufferCreator(layers, stands(600000)).Run(BufferCreator.BufferCreatorAlt.Parallell_ver1);

            Assert.Equal(2, zone.Features.Single().Geometry.NumGeometries);
        }

        // A stream 70 m east of the stand, buffered 100 m, reaches 30 m into it.
        [Fact]
        public void ZoneTakesAStreamFartherThan50mWithinItsWidth()
        {
            var layer = new BufferFileItem(true, "far.shp", 100) { FeatureSet = stream(x: 600170) };

            var zone = new BufferCreator(new List<BufferFileItem> { layer }, stands(600000)).Run(BufferCreator.BufferCreatorAlt.Parallell_ver1);

            Assert.NotNull(zone);
        }
    }

    // The API's zone calls (the HeurekaAPI part's HeurekaZones) read shapefiles of the climate zones, counties and
    // coast that are not among the program's files: they stop in their own file-not-found error.
    public class HeurekaZonesTests
    {
        [Fact]
        public void ZoneCallsWithoutTheirShapefilesSayWhichFileIsMissing()
        {
            var e = Assert.Throws<TypeInitializationException>(() => Teldevex.Heureka.HeurekaAPI.GIS.HeurekaZones.GetClimateCode(600000, 6600000));
            Assert.Contains("Klimat.shp", Assert.IsType<FileNotFoundException>(e.InnerException).Message);
        }
    }

    // The API's configuration calls (the HeurekaAPI part) on a project PlanStart saved: its default control category
    // read from the project file, and a price list file put into that category for every felling.
    public class HeurekaApiTests : ProgramHarness
    {
        [Fact]
        public void TheApiTakesAProjectsControlCategoryAndPutsAPricelistFileIntoIt()
        {
            var project = NewProject("Api");
            Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(project).GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentModelControlTable>().MinFinalFellingAges = new Teldevex.Heureka.DomainLayer.Forest.SpeciesIntCollection(77);
            Click(Menu("File"), "saveToolStripMenuItem");
            var pricelist = new Teldevex.Heureka.DomainLayer.ValueModel.Pricelist("Api prices") { FuelWoodPrice = 150 };
            pricelist.Save(Path.Combine(Folder, "api.Pricelist"));

            var category = Teldevex.Heureka.HeurekaAPI.ConfigurationHandling.ApiProjectManager.GetDefaultControlCategoryFromProject(project.FileName);
            Teldevex.Heureka.HeurekaAPI.ConfigurationHandling.ApiPricelistManager.LoadPricelistIntoControlCategory(Path.Combine(Folder, "api.Pricelist"), category);
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(77, category.GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentModelControlTable>().MinFinalFellingAges[Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode.Spruce]);
            var costs = category.GetControlTable<Teldevex.Heureka.DomainLayer.ValueModel.CostControlTable>();
            Assert.Equal(new[] { "Api prices:150" }, new[] { costs.PricelistFinalFelling, costs.PricelistOrdinaryYoungStand, costs.PricelistOtherThinnings }.Select(l => l.Name + ":" + l.FuelWoodPrice).Distinct());
        }
    }

    // The buffer-zone tool as the program's map hosts it (HeurekaMap.ConfigureBufferZoneTool): the
    // dialog opens in the map's projection, Run splits the stand beside the stream, and once the
    // user agrees to import, the map hands on the new stand map, register and id column.
    [Collection(nameof(GeoprocessingTests))]
    public class BufferZonesMapToolTests : ProgramHarness
    {
        [Fact]
        public void RunFromTheMapSplitsTheStandAndTheMapHandsOnTheNewMapAndRegister()
        {
            GeoprocessingTests.stream().SaveAs(Path.Combine(Folder, "stream.shp"), true);
            string[] result = runFromMap(new BufferFileItem(true, Path.Combine(Folder, "stream.shp"), 20));
            Assert.Equal("StandId", result[2]);
            Assert.True(File.Exists(result[0]));
            Assert.Equal(new[] { "1", "1_BZ_1", "2" }, File.ReadAllLines(result[1]).Skip(1).Select(l => l.Split(';')[0]).OrderBy(k => k));
        }

        // The water layer ticked as a blue-target layer: its class (VS) gives the width (30 m, not
        // the 20 m entered) and the edge zone carries the class and its share.
        [Fact]
        public void RunFromTheMapWithABlueTargetLayerBuffersByTheWatersClass()
        {
            GeoprocessingTests.stream("VS").SaveAs(Path.Combine(Folder, "stream.shp"), true);
            string[] result = runFromMap(new BufferFileItem(true, Path.Combine(Folder, "stream.shp"), 20), blueTarget: true);
            string[] zone = File.ReadAllLines(result[1]).Single(l => l.StartsWith("1_BZ_1;")).Split(';');
            Assert.Equal(0.6, double.Parse(zone[2], System.Globalization.CultureInfo.InvariantCulture), 3);
            Assert.Equal(((int)BlueTargetClassEnum.VS).ToString(), zone[6]);
            Assert.Equal("100", zone[8]);
        }

        private string[] runFromMap(BufferFileItem water, bool blueTarget = false)
        {
            NewProject("Buffer");
            GeoprocessingTests.stands(600000, 601000).SaveAs(Path.Combine(Folder, "stands.shp"), true);
            File.WriteAllLines(Path.Combine(Folder, "register.csv"), new[] { "StandId;Layer;ProdArea;TotalArea", "1;1;2.0;2.5", "2;1;1.0;1.0" });
            using var map = new HeurekaMap(false);
            var tool = new BufferZonesExtension();
            map.ConfigureBufferZoneTool(tool);
            string[] result = null;
            map.OnNewBufferZoneResults += (s, e) => result = e;
            bool ran = false, told = false;
            Step = () =>
            {
                var dialog = Open<BufferZonesDialog>();
                var message = Open<ResultMessageForm>();
                var box = MessageBox();
                if (box != null)
                {
                    Post(box, () => Find<System.Windows.Forms.Button>(box).Single(b => b.Text.Replace("&", "") == "Yes").PerformClick());
                    return true;
                }
                if (message != null && (told = true))
                    Post(message, () => ((System.Windows.Forms.Button)message.AcceptButton).PerformClick());
                else if (dialog != null && !ran)
                {
                    ran = true;
                    var boxes = Find<System.Windows.Forms.TextBox>(dialog).ToDictionary(t => t.Name);
                    boxes["standPolygonFileEdit"].Text = Path.Combine(Folder, "stands.shp");
                    boxes["standRegisterCsvFileEdit"].Text = Path.Combine(Folder, "register.csv");
                    boxes["outputFolderTextBox"].Text = Folder;
                    Find<FileListSelectControl>(dialog).Single().FileList.Add(water);
                    if (blueTarget)
                        Find<System.Windows.Forms.DataGridView>(Find<FileListSelectControl>(dialog).Single()).Single().Rows[0].Cells[2].Value = true;
                    Post(dialog, () => Find<System.Windows.Forms.Button>(dialog).Single(b => b.Name == "runButton").PerformClick());
                }
                else if (dialog != null && told && Find<System.Windows.Forms.Button>(dialog).Single(b => b.Name == "closeButton").Enabled)
                    Post(dialog, () => Find<System.Windows.Forms.Button>(dialog).Single(b => b.Name == "closeButton").PerformClick());
                return false;
            };
            tool.ShowBufferZonesDialog(map, null);
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            return result;
        }
    }
}
