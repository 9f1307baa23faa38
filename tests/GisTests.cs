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
using Teldevex.Heureka.Geoprocessing.Helpers;
using Xunit;

namespace PlanStart.Tests
{
    // Shapefiles and reprojection: the DotSpatial replacement (stubs/DotSpatial) under the
    // program's GIS code (011 GIS, 024 helpers).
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
    }
}
