// The buffer-zone split of the geoprocessing part as its dialog runs it (HeurekaBufferManager): a 100 m square stand
// with a stream along its east edge, a 20 m buffer; prints the new stand register.
using System.IO;
using DotSpatial.Data;
using DotSpatial.Projections;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.Geoprocessing.BufferZones;

// Writes a stand shapefile, a stream shapefile and a stand register to a temp folder, runs the
// manager on them and prints what it writes back.
var dir = Path.Combine(Path.GetTempPath(), "bufferzones-example");
// The folder name is fixed, so an earlier run's files are removed first.
if (Directory.Exists(dir)) Directory.Delete(dir, true);
Directory.CreateDirectory(dir);
var sweref = KnownCoordinateSystems.Projected.NationalGridsSweden.SWEREF99TM;
var gf = new GeometryFactory();

var stands = new FeatureSet(FeatureType.Polygon) { Projection = sweref };
stands.DataTable.Columns.Add("StandId", typeof(string));
// The extent spans 100 m each way in SWEREF99 TM metres, so the stand covers 10 000 m2, the 1 ha
// that its register row gives.
stands.AddFeature(new Extent(600000, 6600000, 600100, 6600100).ToPolygon()).DataRow["StandId"] = "1";
stands.SaveAs(Path.Combine(dir, "stands.shp"), true);

var streams = new FeatureSet(FeatureType.Line) { Projection = sweref };
streams.DataTable.Columns.Add("Name", typeof(string));
// The line runs along the stand's east edge at x = 600100 and past both of its corners, so a 20 m
// buffer overlaps a 20 m by 100 m strip of the stand, 2000 m2.
streams.AddFeature(gf.CreateLineString(new[] { new Coordinate(600100, 6599900), new Coordinate(600100, 6600200) })).DataRow["Name"] = "Stream";
streams.SaveAs(Path.Combine(dir, "stream.shp"), true);

var csv = Path.Combine(dir, "register.csv");
File.WriteAllLines(csv, new[] { "StandId;Layer;ProdArea;TotalArea", "1;1;1.0;1.0" });

var manager = new HeurekaBufferManager(
    new List<BufferFileItem> { new BufferFileItem(true, Path.Combine(dir, "stream.shp"), 20) },
    FeatureSet.OpenFile(Path.Combine(dir, "stands.shp")), csv, "StandId", dir, 10);
// Only reports at 0 percent are printed, as errors, and other progress is ignored.
manager.OnProgressChanged += (s, e) => { if (e.ProgressPercentage == 0) Console.WriteLine("error: " + e.Message); };
manager.Execute();

Console.WriteLine("Stand 1 (100 m x 100 m, 1 ha) beside a stream, buffer 20 m; new stand register:");
foreach (var line in File.ReadAllLines(manager.OutputCsvFileName)) Console.WriteLine("  " + line);
if (File.Exists(manager.OutputShapeFileName ?? ""))
{
    Console.WriteLine("New stand map:");
    foreach (var f in FeatureSet.OpenFile(manager.OutputShapeFileName).Features)
        Console.WriteLine($"  {f.DataRow["StandId"],-8} area {f.Geometry.Area,7:F0} m2  edge zone {f.DataRow["Edgezone"]}");
}
